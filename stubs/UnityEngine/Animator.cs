// Stand-in for the Unity engine: Animator parameters (bools and triggers, no state machine), kept plain.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        // A set trigger stays true (nothing consumes it here).
        public bool GetBool(string name)
        {
            bool value;
            return _parameters.TryGetValue(name, out value) && value;
        }

        public void SetTrigger(string name)
        {
            _parameters[name] = true;
        }
    }
}
