// Stand-in for the Unity engine: UI Text, Image and Button, UnityEvent and the EventSystem selection, kept plain.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [System.Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call != null) _listeners.Add(call);
        }


        public void Invoke()
        {
            // A copy, so a listener may add or remove listeners while the event runs.
            foreach (var call in _listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; set; }

        private GameObject _selected;

        public GameObject currentSelectedGameObject
        {
            get { return _selected; }
        }

        // Prints "select <name>" when the selection moves to another scene object.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (_selected == selected) return;
            _selected = selected;
            if (selected != null && Host.IsScene(selected))
                Host.Print("select " + selected.name);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Text : Behaviour
    {
        private string _text = "";

        public string text
        {
            get { return _text; }
            set
            {
                if (value == _text) return;
                _text = value;
                if (Host.IsScene(gameObject))
                    Host.Print("text " + gameObject.name + ": " + value);
            }
        }
    }

    public class Image : Behaviour
    {
        private Sprite _sprite;

        public Sprite sprite
        {
            get { return _sprite; }
            set
            {
                if (ReferenceEquals(_sprite, value)) return;
                _sprite = value;
                if (Host.IsScene(gameObject))
                    Host.Print("image " + gameObject.name + ": " + (value != null ? value.name : "none"));
            }
        }
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        public void Select()
        {
            if (EventSystem.current == null)
                EventSystem.current = new EventSystem();
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
