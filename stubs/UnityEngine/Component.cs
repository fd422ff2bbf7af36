// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (coroutines, Invoke), kept plain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject go)
        {
            _gameObject = go;
        }

        public GameObject gameObject { get { return _gameObject; } }

        public Transform transform { get { return _gameObject.transform; } }

        /// <summary>
        /// Read-only here; Unity's Component.tag can also be set.
        /// </summary>
        public string tag
        {
            get { return _gameObject.tag; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }

        /// <summary>Called by the host once a frame, after Update, for stand-ins that act by themselves.</summary>
        internal virtual void EngineUpdate()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (awoken && Host.IsScene(gameObject) && gameObject.activeInHierarchy && !Host.building)
                    Host.Send(this, value ? "OnEnable" : "OnDisable", null);
            }
        }
    }

    /// <summary>
    /// A running coroutine: yield null waits one frame, a yielded IEnumerator runs to its end first.
    /// </summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal int lastFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        /// <summary>
        /// Advance keeps nothing of a yielded value that is not an IEnumerator and treats it like
        /// null, so WaitForSeconds gets no timed wait here, unlike in Unity.
        /// </summary>
        internal void Advance()
        {
            lastFrame = Host.frameCount;
            while (_stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                if (!top.MoveNext())
                {
                    _stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                return;
            }
            done = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Host.Run(coroutine);
            return coroutine;
        }

        public void Invoke(string methodName, float time)
        {
            Host.AddInvoke(this, methodName, time);
        }
    }
}
