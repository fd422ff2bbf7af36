// Stand-in for the Unity engine: Input (keys and touches set by the host), KeyCode, Touch and TouchPhase, kept plain.
using System.Collections.Generic;

namespace UnityEngine
{
    // Values as in Unity.
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }

        public Touch(Vector2 position, TouchPhase phase)
        {
            this.position = position;
            this.phase = phase;
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _current = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _previous = new HashSet<KeyCode>();
        private static Touch[] _touches = new Touch[0];

        // Down and Up are true only during the frame after the host changed the key's state.
        public static bool GetKeyDown(KeyCode key)
        {
            return _current.Contains(key) && !_previous.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !_current.Contains(key) && _previous.Contains(key);
        }

        public static Touch[] touches
        {
            get { return (Touch[])_touches.Clone(); }
        }


        // Host setters.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) _current.Add(key);
            else _current.Remove(key);
        }

        // The touches stay as set until the host sets others.
        public static void SetTouches(params Touch[] touches)
        {
            _touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
        }

        internal static void EndFrame()
        {
            _previous.Clear();
            _previous.UnionWith(_current);
        }

        internal static void Reset()
        {
            _current.Clear();
            _previous.Clear();
            _touches = new Touch[0];
        }
    }
}
