// Stand-in for the Unity engine: UI Text, Image and Button, UnityEvent, the EventSystem selection and EventTrigger,
// kept plain.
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

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private UnityAction<T0> _calls;

        public void AddListener(UnityAction<T0> call)
        {
            _calls += call;
        }

        public void Invoke(T0 arg0)
        {
            if (_calls != null) _calls(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public enum EventTriggerType
    {
        PointerEnter
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerEnter;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        // The event system calls this when the pointer enters the object.
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            foreach (Entry entry in triggers)
                if (entry.eventID == EventTriggerType.PointerEnter)
                    entry.callback.Invoke(eventData);
        }
    }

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
            // Only a line is printed here, while Unity's event system also sends deselect to the
            // old object and select to the new one.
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
            // An event system is made here when none exists, while Unity's Selectable.Select
            // returns without selecting anything if there is no current event system.
            if (EventSystem.current == null)
                EventSystem.current = new EventSystem();
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
