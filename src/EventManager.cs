using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using XboxCtrlrInput;

/// <summary>
/// Handles the event manager for both keyboard & mouse and touch.
/// </summary>
public class EventManager : Singleton<EventManager>
{
    /// <summary>
    /// This is the key for one player's button in the button dictionaries and list. Identity is
    /// playerNumber plus button only.
    /// </summary>
    public class ControllerAndButton
    {
        public int playerNumber;
        public XboxButton button;

        /// <summary>
        /// Like ControllerAndAxis, this constructor clamps, so the dispatch methods find the key that
        /// Register and Unregister stored: a button registered for player 7 is stored under player 4,
        /// and ControllerButtonIsDown(7, ...) reaches it.
        /// </summary>
        public ControllerAndButton(int a_PlayerNumber, XboxButton a_Button)
        {
            playerNumber = Mathf.Clamp(a_PlayerNumber, 1, 4);
            button = a_Button;
        }

        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if (ReferenceEquals(obj, null) || (GetType() != obj.GetType()))
                return false;

            var b = obj as ControllerAndButton;
            return this == b;
        }

        public override int GetHashCode()
        {
            // The hash is built from the same two fields that == compares, so equal keys always
            // hash alike, which Dictionary lookups depend on. Example: player 2 with a button
            // whose hash is 5 hashes the string "2-5xyz".
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            // int.GetHashCode returns the number itself, so the first part is the plain player
            // number. The trailing "xyz" is the same for every key and has no effect on which keys
            // match.
            return string.Format("{0}-{1}xyz", playerNumber.GetHashCode().ToString(), button.GetHashCode().ToString());
        }

        public static bool operator ==(ControllerAndButton lhs, ControllerAndButton rhs)
        {
            // Equality is by value: two separately built keys with the same player and button are
            // equal. This lets every call build a fresh key instead of finding the stored
            // instance.
            if ((lhs.playerNumber == rhs.playerNumber) && (lhs.button == rhs.button))
            {
                return true;
            }

            return false;
        }

        public static bool operator !=(ControllerAndButton lhs, ControllerAndButton rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// This is the key for one player's axis. analogNumber is a snapshot and plays no part in
    /// identity.
    /// </summary>
    public class ControllerAndAxis
    {
        public int playerNumber;
        public XboxAxis axis;
        public float analogNumber;

        public ControllerAndAxis(int a_PlayerNumber, XboxAxis a_Axis)
        {
            // Clamping here means an out-of-range player still finds a registration.
            // ControllerAxisHasMoved(0, axis, v) looks up player 1's handlers, yet those handlers
            // receive the unclamped 0 as playerNumber.
            playerNumber = Mathf.Clamp(a_PlayerNumber, 1, 4);
            axis = a_Axis;
            // The stick reading is taken once, here, and only when that controller is plugged in;
            // otherwise it is 0. It is not part of Equals, == or the hash, so two keys for the
            // same player and axis match whatever each one read. Every register, unregister and
            // dispatch builds a new key, so each of them also queries XCI.
            analogNumber = (XCI.IsPluggedIn(playerNumber)) ? XCI.GetAxis(axis, playerNumber) : 0f;
        }

        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if (ReferenceEquals(obj, null) || (GetType() != obj.GetType()))
                return false;

            var b = obj as ControllerAndAxis;
            return this == b;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}xyz", playerNumber.GetHashCode().ToString(), axis.GetHashCode().ToString());
        }

        public static bool operator ==(ControllerAndAxis lhs, ControllerAndAxis rhs)
        {
            if ((lhs.playerNumber == rhs.playerNumber) && (lhs.axis == rhs.axis))
            {
                return true;
            }

            return false;
        }

        public static bool operator !=(ControllerAndAxis lhs, ControllerAndAxis rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// Key Event Handler delegate.
    /// </summary>
    public delegate void KeyEventHandler(KeyCode key);

    /// <summary>
    /// Touch Event Handler delegate.
    /// </summary>
    public delegate void TouchEventHandler(Touch touch);

    /// <summary>
    /// Named Event Handler delegate.
    /// </summary>
    public delegate void NamedEventHandler();

    /// <summary>
    /// Controller Button Event Handler delegate.
    /// </summary>
    public delegate void ControllerButtonEventHandler(int playerNumber, XboxButton button);

    /// <summary>
    /// Controller Axis Event Handler delegate.
    /// </summary>
    public delegate void ControllerAxisEventHandler(int playerNumber, XboxAxis axis, float newAnalogValue);

    /// <summary>
    /// These are set and cleared only by the handlers installed in _SetupHoldingKeys. They
    /// therefore reflect only the presses and releases passed to KeyIsDown and KeyIsUp.
    /// </summary>
    private bool m_Ctrl;
    private bool m_Alt;
    private bool m_Shift;

    /// <summary>
    /// These lists record every key, collider, name and controller input ever registered, for
    /// callers to read, while the dictionaries below hold the handlers. An item stays in its list
    /// after its last handler is removed.
    /// </summary>
    private List<KeyCode> m_Keys;
    private List<Collider2D> m_2DTouchColliders;
    private List<string> m_Names;
    private List<ControllerAndButton> m_ControllerButtons;
    private List<ControllerAndAxis> m_ControllerAxes;

    private Dictionary<KeyCode, KeyEventHandler> m_KeyDownEvents;
    private Dictionary<KeyCode, KeyEventHandler> m_KeyUpEvents;
    private Dictionary<Collider2D, TouchEventHandler> m_TouchBeganEvents;
    private Dictionary<Collider2D, TouchEventHandler> m_TouchMovedEvents;
    private Dictionary<Collider2D, TouchEventHandler> m_TouchStationaryEvents;
    private Dictionary<Collider2D, TouchEventHandler> m_TouchEndedEvents;
    private Dictionary<string, NamedEventHandler> m_NamedEvents;
    private Dictionary<ControllerAndButton, ControllerButtonEventHandler> m_ControllerButtonDownEvents;
    private Dictionary<ControllerAndButton, ControllerButtonEventHandler> m_ControllerButtonUpEvents;
    private Dictionary<ControllerAndButton, ControllerButtonEventHandler> m_ControllerButtonHoldEvents;
    private Dictionary<ControllerAndAxis, ControllerAxisEventHandler> m_ControllerAxisMoveEvents;

    public bool isCtrlDown
    {
        get { return m_Ctrl; }
    }
    public bool isShiftDown
    {
        get { return m_Shift; }
    }
    public bool isAltDown
    {
        get { return m_Alt; }
    }

    /// <summary>
    /// This returns the live list, not a copy, so changes made through it change the manager's own
    /// list.
    /// </summary>
    public List<KeyCode> keys
    {
        get { return m_Keys; }
    }
    public List<string> eventDescriptions
    {
        get { return m_Names; }
    }
    public List<Collider2D> touchColliders2D
    {
        get { return m_2DTouchColliders; }
    }
    public List<ControllerAndButton> controllerButtons
    {
        get { return m_ControllerButtons; }
    }
    public List<ControllerAndAxis> controllerAxes
    {
        get { return m_ControllerAxes; }
    }

    private void Awake()
    {
        m_Keys = new List<KeyCode>();
        m_2DTouchColliders = new List<Collider2D>();
        m_Names = new List<string>();
        m_ControllerButtons = new List<ControllerAndButton>();
        m_ControllerAxes = new List<ControllerAndAxis>();

        m_KeyDownEvents = new Dictionary<KeyCode, KeyEventHandler>();
        m_KeyUpEvents = new Dictionary<KeyCode, KeyEventHandler>();
        m_TouchBeganEvents = new Dictionary<Collider2D, TouchEventHandler>();
        m_TouchMovedEvents = new Dictionary<Collider2D, TouchEventHandler>();
        m_TouchStationaryEvents = new Dictionary<Collider2D, TouchEventHandler>();
        m_TouchEndedEvents = new Dictionary<Collider2D, TouchEventHandler>();
        m_NamedEvents = new Dictionary<string, NamedEventHandler>();
        m_ControllerButtonDownEvents = new Dictionary<ControllerAndButton, ControllerButtonEventHandler>();
        m_ControllerButtonUpEvents = new Dictionary<ControllerAndButton, ControllerButtonEventHandler>();
        m_ControllerButtonHoldEvents = new Dictionary<ControllerAndButton, ControllerButtonEventHandler>();
        m_ControllerAxisMoveEvents = new Dictionary<ControllerAndAxis, ControllerAxisEventHandler>();

        // This runs last because it writes into the dictionaries created above. Any Register call
        // made before Awake finds them null and throws.
        _SetupHoldingKeys();
    }

    /// <summary>
    /// Register a delegate for a specific key down event.  When the event is triggered, that 
    /// registered delegate can react to the event.
    /// </summary>
    /// <param name="key">The key to listen for down events on</param>
    /// <param name="keyEvent">The delegate</param>
    public void RegisterKeyDownEvent(KeyCode key, KeyEventHandler keyEvent)
    {
        // The first registration uses Add and later ones use +=, so several handlers can share one
        // key and run in registration order. Registering the same delegate twice makes it run
        // twice and needs two unregisters. A null first handler is stored as null, which is why
        // the dispatch methods check for null.
        if (m_KeyDownEvents.ContainsKey(key))
        {
            m_KeyDownEvents[key] += keyEvent;
        }
        else
        {
            // m_Keys is shared by down and up registrations, hence the Contains check. It only
            // grows: unregistering never removes a key from it.
            if (m_Keys.Contains(key) == false)
            {
                m_Keys.Add(key);
            }

            m_KeyDownEvents.Add(key, keyEvent);
        }
    }

    /// <summary>
    /// Register a delegate for a specific key up event.  When the event is triggered, that 
    /// registered delegate can react to the event.
    /// </summary>
    /// <param name="key">The key to listen for up events on</param>
    /// <param name="keyEvent">The delegate</param>
    public void RegisterKeyUpEvent(KeyCode key, KeyEventHandler keyEvent)
    {
        if (m_KeyUpEvents.ContainsKey(key))
        {
            m_KeyUpEvents[key] += keyEvent;
        }
        else
        {
            if (m_Keys.Contains(key) == false)
            {
                m_Keys.Add(key);
            }

            m_KeyUpEvents.Add(key, keyEvent);
        }
    }

    /// <summary>
    /// Unregister a key down event delegate.
    /// </summary>
    /// <param name="key">The key event to unregister from</param>
    /// <param name="keyEvent">The delegate to unregister</param>
    public void UnregisterKeyDownEvent(KeyCode key, KeyEventHandler keyEvent)
    {
        if (m_KeyDownEvents.ContainsKey(key))
        {
            // -= removes the last matching entry from the invocation list; a delegate that was
            // never added leaves it unchanged. When the list becomes empty the result is null and
            // the entry is dropped, so the next registration takes the Add path again.
            m_KeyDownEvents[key] -= keyEvent;

            if (m_KeyDownEvents[key] == null)
            {
                m_KeyDownEvents.Remove(key);
            }
        }
    }

    /// <summary>
    /// Unregister a key up event delegate.
    /// </summary>
    /// <param name="key">The key event to unregister from</param>
    /// <param name="keyEvent">The delegate to unregister</param>
    public void UnregisterKeyUpEvent(KeyCode key, KeyEventHandler keyEvent)
    {
        if (m_KeyUpEvents.ContainsKey(key))
        {
            m_KeyUpEvents[key] -= keyEvent;

            if (m_KeyUpEvents[key] == null)
            {
                m_KeyUpEvents.Remove(key);
            }
        }
    }

    /// <summary>
    /// Register a delegate for a specific named event.  When the event is triggered, that 
    /// registered delegate can react to the event.
    /// </summary>
    /// <param name="eventDescription">The event's name to receive updates on</param>
    /// <param name="namedEvent">The delegate</param>
    public void RegisterNamedEvent(string eventDescription, NamedEventHandler namedEvent)
    {
        // Names are compared with the default string comparer, so they are case-sensitive. A null
        // name throws from the dictionary.
        if (m_NamedEvents.ContainsKey(eventDescription))
        {
            m_NamedEvents[eventDescription] += namedEvent;
        }
        else
        {
            // m_Names only grows; unregistering the last handler for a name leaves the name
            // listed.
            if (m_Names.Contains(eventDescription) == false)
            {
                m_Names.Add(eventDescription);
            }

            m_NamedEvents.Add(eventDescription, namedEvent);
        }
    }

    /// <summary>
    /// Unregister a named event delegate.
    /// </summary>
    /// <param name="eventDescription">The named event to unregister from</param>
    /// <param name="namedEvent">The delegate to unregister</param>
    public void UnregisterNamedEvent(string eventDescription, NamedEventHandler namedEvent)
    {
        if (m_NamedEvents.ContainsKey(eventDescription))
        {
            m_NamedEvents[eventDescription] -= namedEvent;

            if (m_NamedEvents[eventDescription] == null)
            {
                m_NamedEvents.Remove(eventDescription);
            }
        }
    }

    /// <summary>
    /// Register a delegate for a specific touch began event on a 2D collider.  When the event is triggered, 
    /// that registered delegate can react to the event.
    /// </summary>
    /// <param name="collider">The collider to listen for began events on</param>
    /// <param name="touchEvent">The delegate</param>
    public void RegisterTouchBeganEvent(Collider2D collider, TouchEventHandler touchEvent)
    {
        // One collider can hold up to four separate handler chains, one per touch phase, but it
        // appears only once in m_2DTouchColliders. That list never shrinks.
        if (m_TouchBeganEvents.ContainsKey(collider))
        {
            m_TouchBeganEvents[collider] += touchEvent;
        }
        else
        {
            if (m_2DTouchColliders.Contains(collider) == false)
            {
                m_2DTouchColliders.Add(collider);
            }

            m_TouchBeganEvents.Add(collider, touchEvent);
        }
    }

    /// <summary>
    /// Register a delegate for a specific touch moved event.  When the event is triggered, 
    /// that registered delegate can react to the event.
    /// </summary>
    /// <param name="collider">The collider to listen for moved events on</param>
    /// <param name="touchEvent">The delegate</param>
    public void RegisterTouchMovedEvent(Collider2D collider, TouchEventHandler touchEvent)
    {
        if (m_TouchMovedEvents.ContainsKey(collider))
        {
            m_TouchMovedEvents[collider] += touchEvent;
        }
        else
        {
            if (m_2DTouchColliders.Contains(collider) == false)
            {
                m_2DTouchColliders.Add(collider);
            }

            m_TouchMovedEvents.Add(collider, touchEvent);
        }
    }

    /// <summary>
    /// Register a delegate for a specific touch stationary event.  When the event is triggered, 
    /// that registered delegate can react to the event.
    /// </summary>
    /// <param name="collider">The collider to listen for stationary events on</param>
    /// <param name="touchEvent">The delegate</param>
    public void RegisterTouchStationaryEvent(Collider2D collider, TouchEventHandler touchEvent)
    {
        if (m_TouchStationaryEvents.ContainsKey(collider))
        {
            m_TouchStationaryEvents[collider] += touchEvent;
        }
        else
        {
            if (m_2DTouchColliders.Contains(collider) == false)
            {
                m_2DTouchColliders.Add(collider);
            }

            m_TouchStationaryEvents.Add(collider, touchEvent);
        }
    }

    /// <summary>
    /// Register a delegate for a specific touch ended event.  When the event is triggered, 
    /// that registered delegate can react to the event.
    /// </summary>
    /// <param name="collider">The collider to listen for ended events on</param>
    /// <param name="touchEvent">The delegate</param>
    public void RegisterTouchEndedEvent(Collider2D collider, TouchEventHandler touchEvent)
    {
        if (m_TouchEndedEvents.ContainsKey(collider))
        {
            m_TouchEndedEvents[collider] += touchEvent;
        }
        else
        {
            if (m_2DTouchColliders.Contains(collider) == false)
            {
                m_2DTouchColliders.Add(collider);
            }

            m_TouchEndedEvents.Add(collider, touchEvent);
        }
    }

    /// <summary>
    /// Unregister a touch began event delegate.
    /// </summary>
    /// <param name="collider">The collider to unregister from</param>
    /// <param name="touchEvent">The delegate to unregister</param>
    public void UnregisterTouchBeganEvent(Collider2D collider, TouchEventHandler touchEvent)
    {
        if (m_TouchBeganEvents.ContainsKey(collider))
        {
            m_TouchBeganEvents[collider] -= touchEvent;

            if (m_TouchBeganEvents[collider] == null)
            {
                m_TouchBeganEvents.Remove(collider);
            }
        }
    }

    /// <summary>
    /// Unregister a touch moved event delegate.
    /// </summary>
    /// <param name="collider">The collider to unregister from</param>
    /// <param name="touchEvent">The delegate to unregister</param>
    public void UnregisterTouchMovedEvent(Collider2D collider, TouchEventHandler touchEvent)
    {
        if (m_TouchMovedEvents.ContainsKey(collider))
        {
            m_TouchMovedEvents[collider] -= touchEvent;

            if (m_TouchMovedEvents[collider] == null)
            {
                m_TouchMovedEvents.Remove(collider);
            }
        }
    }

    /// <summary>
    /// Unregister a touch stationary event delegate.
    /// </summary>
    /// <param name="collider">The collider to unregister from</param>
    /// <param name="touchEvent">The delegate to unregister</param>
    public void UnregisterTouchStationaryEvent(Collider2D collider, TouchEventHandler touchEvent)
    {
        if (m_TouchStationaryEvents.ContainsKey(collider))
        {
            m_TouchStationaryEvents[collider] -= touchEvent;

            if (m_TouchStationaryEvents[collider] == null)
            {
                m_TouchStationaryEvents.Remove(collider);
            }
        }
    }

    /// <summary>
    /// Unregister a touch ended event delegate.
    /// </summary>
    /// <param name="collider">The collider to unregister from</param>
    /// <param name="touchEvent">The delegate to unregister</param>
    public void UnregisterTouchEndedEvent(Collider2D collider, TouchEventHandler touchEvent)
    {
        if (m_TouchEndedEvents.ContainsKey(collider))
        {
            m_TouchEndedEvents[collider] -= touchEvent;

            if (m_TouchEndedEvents[collider] == null)
            {
                m_TouchEndedEvents.Remove(collider);
            }
        }
    }

    /// <summary>
    /// Register a delegate for a specific button down event.  When the event is triggered, that 
    /// registered delegate can react to the event.
    /// </summary>
    /// <param name="playerNumber">The player's controller to listen for down events on</param>
    /// <param name="button">The button to listen for down events on</param>
    /// <param name="controllerEvent">The delegate</param>
    public void RegisterControllerButtonDownEvent(int playerNumber, XboxButton button, ControllerButtonEventHandler controllerEvent)
    {
        // Out-of-range players register under the nearest valid number: 0 and -3 become 1, and 9
        // becomes 4.
        playerNumber = Mathf.Clamp(playerNumber, 1, 4);
        var key = new ControllerAndButton(playerNumber, button);

        if (m_ControllerButtonDownEvents.ContainsKey(key))
        {
            m_ControllerButtonDownEvents[key] += controllerEvent;
        }
        else
        {
            // m_ControllerButtons is shared by down, up and hold registrations. Contains uses
            // Equals, so a freshly built but equal key is not added a second time.
            if (m_ControllerButtons.Contains(key) == false)
            {
                m_ControllerButtons.Add(key);
            }

            m_ControllerButtonDownEvents.Add(key, controllerEvent);
        }
    }

    /// <summary>
    /// Register a delegate for a specific button up event.  When the event is triggered, that 
    /// registered delegate can react to the event.
    /// </summary>
    /// <param name="playerNumber">The player's controller to listen for up events on</param>
    /// <param name="button">The button to listen for up events on</param>
    /// <param name="controllerEvent">The delegate</param>
    public void RegisterControllerButtonUpEvent(int playerNumber, XboxButton button, ControllerButtonEventHandler controllerEvent)
    {
        playerNumber = Mathf.Clamp(playerNumber, 1, 4);
        var key = new ControllerAndButton(playerNumber, button);

        if (m_ControllerButtonUpEvents.ContainsKey(key))
        {
            m_ControllerButtonUpEvents[key] += controllerEvent;
        }
        else
        {
            if (m_ControllerButtons.Contains(key) == false)
            {
                m_ControllerButtons.Add(key);
            }

            m_ControllerButtonUpEvents.Add(key, controllerEvent);
        }
    }

    /// <summary>
    /// Register a delegate for a specific button hold event.  When the event is triggered, that 
    /// registered delegate can react to the event.
    /// </summary>
    /// <param name="playerNumber">The player's controller to listen for hold events on</param>
    /// <param name="button">The button to listen for hold events on</param>
    /// <param name="controllerEvent">The delegate</param>
    public void RegisterControllerButtonHoldEvent(int playerNumber, XboxButton button, ControllerButtonEventHandler controllerEvent)
    {
        playerNumber = Mathf.Clamp(playerNumber, 1, 4);
        var key = new ControllerAndButton(playerNumber, button);

        if (m_ControllerButtonHoldEvents.ContainsKey(key))
        {
            m_ControllerButtonHoldEvents[key] += controllerEvent;
        }
        else
        {
            if (m_ControllerButtons.Contains(key) == false)
            {
                m_ControllerButtons.Add(key);
            }

            m_ControllerButtonHoldEvents.Add(key, controllerEvent);
        }
    }

    /// <summary>
    /// Register a delegate for a specific axis move event.  When the event is triggered, that 
    /// registered delegate can react to the event.
    /// </summary>
    /// <param name="playerNumber">The player's controller to listen for move events on</param>
    /// <param name="axis">The axis to listen for move events on</param>
    /// <param name="controllerEvent">The delegate</param>
    public void RegisterControllerAxisMoveEvent(int playerNumber, XboxAxis axis, ControllerAxisEventHandler controllerEvent)
    {
        playerNumber = Mathf.Clamp(playerNumber, 1, 4);
        // The constructor clamps again and reads the stick; the value it reads plays no part in
        // the lookup.
        var key = new ControllerAndAxis(playerNumber, axis);

        if (m_ControllerAxisMoveEvents.ContainsKey(key))
        {
            m_ControllerAxisMoveEvents[key] += controllerEvent;
        }
        else
        {
            if (m_ControllerAxes.Contains(key) == false)
            {
                m_ControllerAxes.Add(key);
            }

            m_ControllerAxisMoveEvents.Add(key, controllerEvent);
        }
    }

    /// <summary>
    /// Unregister a controller button down event delegate.
    /// </summary>
    /// <param name="playerNumber">The player's controller to listen for down events on</param>
    /// <param name="button">The button to unregister from</param>
    /// <param name="controllerEvent">The delegate to unregister</param>
    public void UnregisterControllerButtonDownEvent(int playerNumber, XboxButton button, ControllerButtonEventHandler controllerEvent)
    {
        // The player is clamped the same way as at registration so the keys match. Unregistering
        // player 0 removes a handler that was registered for player 0 and stored under 1.
        playerNumber = Mathf.Clamp(playerNumber, 1, 4);
        var key = new ControllerAndButton(playerNumber, button);
        if (m_ControllerButtonDownEvents.ContainsKey(key))
        {
            m_ControllerButtonDownEvents[key] -= controllerEvent;

            if (m_ControllerButtonDownEvents[key] == null)
            {
                m_ControllerButtonDownEvents.Remove(key);
            }
        }
    }

    /// <summary>
    /// Unregister a controller button up event delegate.
    /// </summary>
    /// <param name="playerNumber">The player's controller to listen for up events on</param>
    /// <param name="button">The button to unregister from</param>
    /// <param name="controllerEvent">The delegate to unregister</param>
    public void UnregisterControllerButtonUpEvent(int playerNumber, XboxButton button, ControllerButtonEventHandler controllerEvent)
    {
        playerNumber = Mathf.Clamp(playerNumber, 1, 4);
        var key = new ControllerAndButton(playerNumber, button);
        if (m_ControllerButtonUpEvents.ContainsKey(key))
        {
            m_ControllerButtonUpEvents[key] -= controllerEvent;

            if (m_ControllerButtonUpEvents[key] == null)
            {
                m_ControllerButtonUpEvents.Remove(key);
            }
        }
    }

    /// <summary>
    /// Unregister a controller button hold event delegate.
    /// </summary>
    /// <param name="playerNumber">The player's controller to listen for hold events on</param>
    /// <param name="button">The button to unregister from</param>
    /// <param name="controllerEvent">The delegate to unregister</param>
    public void UnregisterControllerButtonHoldEvent(int playerNumber, XboxButton button, ControllerButtonEventHandler controllerEvent)
    {
        playerNumber = Mathf.Clamp(playerNumber, 1, 4);
        var key = new ControllerAndButton(playerNumber, button);
        if (m_ControllerButtonHoldEvents.ContainsKey(key))
        {
            m_ControllerButtonHoldEvents[key] -= controllerEvent;

            if (m_ControllerButtonHoldEvents[key] == null)
            {
                m_ControllerButtonHoldEvents.Remove(key);
            }
        }
    }

    /// <summary>
    /// Unregister a controller axis move event delegate.
    /// </summary>
    /// <param name="playerNumber">The player's controller to listen for move events on</param>
    /// <param name="axis">The axis to unregister from</param>
    /// <param name="controllerEvent">The delegate to unregister</param>
    public void UnregisterControllerAxisMoveEvent(int playerNumber, XboxAxis axis, ControllerAxisEventHandler controllerEvent)
    {
        playerNumber = Mathf.Clamp(playerNumber, 1, 4);
        var key = new ControllerAndAxis(playerNumber, axis);
        if (m_ControllerAxisMoveEvents.ContainsKey(key))
        {
            m_ControllerAxisMoveEvents[key] -= controllerEvent;

            if (m_ControllerAxisMoveEvents[key] == null)
            {
                m_ControllerAxisMoveEvents.Remove(key);
            }
        }
    }

    /// <summary>
    /// Trigger the input that a key is down.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="key"></param>
    public void KeyIsDown(KeyCode key)
    {
        KeyEventHandler keyEvent = null;
        // The delegate is read once before it is invoked. Delegates are immutable, so a handler
        // that unregisters itself or another handler during the call does not stop the rest of
        // this invocation list. An exception thrown by one handler skips the handlers after it.
        if (m_KeyDownEvents.TryGetValue(key, out keyEvent))
        {
            if (keyEvent != null)
            {
                keyEvent(key);
            }
        }
    }

    /// <summary>
    /// Trigger the input that a key is up.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="key"></param>
    public void KeyIsUp(KeyCode key)
    {
        KeyEventHandler keyEvent = null;
        if (m_KeyUpEvents.TryGetValue(key, out keyEvent))
        {
            if (keyEvent != null)
            {
                keyEvent(key);
            }
        }
    }

    /// <summary>
    /// Trigger the named event.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="eventName"></param>
    public void NamedEventOccurred(string eventName)
    {
        NamedEventHandler namedEvent = null;
        // An unknown name is ignored; a null name throws from TryGetValue.
        if (m_NamedEvents.TryGetValue(eventName, out namedEvent))
        {
            if (namedEvent != null)
            {
                namedEvent();
            }
        }
    }

    /// <summary>
    /// Trigger the input that someone is touching.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="collider"></param>
    /// <param name="touch"></param>
    public void ColliderBeganTouchOccured(Collider2D collider, Touch touch)
    {
        TouchEventHandler touchEvent = null;
        // A touch on a collider with no handler for this phase is ignored. A null collider
        // reference throws from TryGetValue.
        if (m_TouchBeganEvents.TryGetValue(collider, out touchEvent))
        {
            if (touchEvent != null)
            {
                touchEvent(touch);
            }
        }
    }

    /// <summary>
    /// Trigger the moved input when somone is touching and then moves around.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="collider"></param>
    /// <param name="touch"></param>
    public void ColliderMovedTouchOccured(Collider2D collider, Touch touch)
    {
        TouchEventHandler touchEvent = null;
        if (m_TouchMovedEvents.TryGetValue(collider, out touchEvent))
        {
            if (touchEvent != null)
            {
                touchEvent(touch);
            }
        }
    }

    /// <summary>
    /// Trigger the stationary input when somone is touching and then stop/is being held.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="collider"></param>
    /// <param name="touch"></param>
    public void ColliderStationaryTouchOccured(Collider2D collider, Touch touch)
    {
        TouchEventHandler touchEvent = null;
        if (m_TouchStationaryEvents.TryGetValue(collider, out touchEvent))
        {
            if (touchEvent != null)
            {
                touchEvent(touch);
            }
        }
    }

    /// <summary>
    /// Trigger the input when someone stops touching.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="collider"></param>
    /// <param name="touch"></param>
    public void ColliderEndedTouchOccured(Collider2D collider, Touch touch)
    {
        TouchEventHandler touchEvent = null;
        if (m_TouchEndedEvents.TryGetValue(collider, out touchEvent))
        {
            if (touchEvent != null)
            {
                touchEvent(touch);
            }
        }
    }

    /// <summary>
    /// Trigger the input that a button is down.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="playerNumber"></param>
    /// <param name="button"></param>
    public void ControllerButtonIsDown(int playerNumber, XboxButton button)
    {
        // The key clamps the player number; the handler gets the caller's unclamped number.
        ControllerAndButton key = new ControllerAndButton(playerNumber, button);
        ControllerButtonEventHandler controllerEvent = null;
        if (m_ControllerButtonDownEvents.TryGetValue(key, out controllerEvent))
        {
            if (controllerEvent != null)
            {
                controllerEvent(playerNumber, button);
            }
        }
    }

    /// <summary>
    /// Trigger the input that a button is up.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="playerNumber"></param>
    /// <param name="button"></param>
    public void ControllerButtonIsUp(int playerNumber, XboxButton button)
    {
        ControllerAndButton key = new ControllerAndButton(playerNumber, button);
        ControllerButtonEventHandler controllerEvent = null;
        if (m_ControllerButtonUpEvents.TryGetValue(key, out controllerEvent))
        {
            if (controllerEvent != null)
            {
                controllerEvent(playerNumber, button);
            }
        }
    }

    /// <summary>
    /// Trigger the input that a button is being held.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="playerNumber"></param>
    /// <param name="button"></param>
    public void ControllerButtonIsHeld(int playerNumber, XboxButton button)
    {
        ControllerAndButton key = new ControllerAndButton(playerNumber, button);
        ControllerButtonEventHandler controllerEvent = null;
        if (m_ControllerButtonHoldEvents.TryGetValue(key, out controllerEvent))
        {
            if (controllerEvent != null)
            {
                controllerEvent(playerNumber, button);
            }
        }
    }

    /// <summary>
    /// Trigger the input that an axis has moved.  This call is usually made in the event manager object's Update method.
    /// </summary>
    /// <param name="playerNumber"></param>
    /// <param name="axis"></param>
    /// <param name="newAnalogValue"></param>
    public void ControllerAxisHasMoved(int playerNumber, XboxAxis axis, float newAnalogValue)
    {
        // The constructor clamps the player and polls XCI for a value that is then unused. The
        // handler gets newAnalogValue and the caller's unclamped playerNumber.
        ControllerAndAxis key = new ControllerAndAxis(playerNumber, axis);
        ControllerAxisEventHandler controllerEvent = null;
        if (m_ControllerAxisMoveEvents.TryGetValue(key, out controllerEvent))
        {
            if (controllerEvent != null)
            {
                controllerEvent(playerNumber, axis, newAnalogValue);
            }
        }
    }

    /// <summary>
    /// Setup the keys that we want to hold some type of state in regards to them being pressed (like Ctrl+S or Ctrl+Alt+N)
    /// </summary>
    private void _SetupHoldingKeys()
    {
        // This must run after the dictionaries are created and only once, because Dictionary.Add
        // throws on a duplicate key.
        m_Ctrl = false;
        m_Alt = false;
        m_Shift = false;
        
        // These entries go straight into the dictionaries rather than through RegisterKeyDownEvent
        // or RegisterKeyUpEvent, so they are not added to m_Keys. Later registrations for any of
        // these six keys take the += path and so never add them to m_Keys either. The built-in
        // handlers are anonymous and cannot be passed to the unregister methods, so these entries
        // are never removed.
        m_KeyDownEvents.Add(
            KeyCode.LeftAlt,
            delegate (KeyCode k)
            {
                m_Alt = true;
            });
        m_KeyDownEvents.Add(
            KeyCode.RightAlt,
            delegate (KeyCode k)
            {
                m_Alt = true;
            });
        m_KeyDownEvents.Add(
            KeyCode.LeftShift,
            delegate (KeyCode k)
            {
                m_Shift = true;
            });
        m_KeyDownEvents.Add(
            KeyCode.RightShift,
            delegate (KeyCode k)
            {
                m_Shift = true;
            });
        m_KeyDownEvents.Add(
            KeyCode.LeftControl,
            delegate (KeyCode k)
            {
                m_Ctrl = true;
            });
        m_KeyDownEvents.Add(
            KeyCode.RightControl,
            delegate (KeyCode k)
            {
                m_Ctrl = true;
            });

        // Left and right share one flag. Releasing either side clears it even while the other side
        // is still held.
        m_KeyUpEvents.Add(
            KeyCode.LeftAlt,
            delegate (KeyCode k)
            {
                m_Alt = false;
            });
        m_KeyUpEvents.Add(
            KeyCode.RightAlt,
            delegate (KeyCode k)
            {
                m_Alt = false;
            });
        m_KeyUpEvents.Add(
            KeyCode.LeftShift,
            delegate (KeyCode k)
            {
                m_Shift = false;
            });
        m_KeyUpEvents.Add(
            KeyCode.RightShift,
            delegate (KeyCode k)
            {
                m_Shift = false;
            });
        m_KeyUpEvents.Add(
            KeyCode.LeftControl,
            delegate (KeyCode k)
            {
                m_Ctrl = false;
            });
        m_KeyUpEvents.Add(
            KeyCode.RightControl,
            delegate (KeyCode k)
            {
                m_Ctrl = false;
            });
    }
}
