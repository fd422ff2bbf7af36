// Stand-in for the XboxCtrlrInput gamepad library and the four pads (state set by the host), kept plain.
using System;

namespace XboxCtrlrInput
{
    public enum XboxButton
    {
        A, B, X, Y, Start, Back, LeftStick, RightStick, LeftBumper, RightBumper,
        DPadUp, DPadDown, DPadLeft, DPadRight,
    }

    public enum XboxAxis { LeftStickX, LeftStickY, RightStickX, RightStickY, LeftTrigger, RightTrigger }

    public enum XboxController { All = 0, First = 1, Second = 2, Third = 3, Fourth = 4 }

    // Pads are numbered 1 to 4; pad 0 (or All, or no pad named) means any plugged-in pad.
    public static class XCI
    {
        private const int Pads = 4;
        private static readonly int ButtonCount = Enum.GetValues(typeof(XboxButton)).Length;
        private static readonly int AxisCount = Enum.GetValues(typeof(XboxAxis)).Length;

        private static readonly bool[,] _current = new bool[Pads + 1, ButtonCount];
        private static readonly bool[,] _previous = new bool[Pads + 1, ButtonCount];
        private static readonly float[,] _axes = new float[Pads + 1, AxisCount];
        private static readonly bool[] _plugged = { false, true, true, true, true };

        public static bool IsPluggedIn(int controllerNumber)
        {
            if (controllerNumber == 0)
            {
                for (var pad = 1; pad <= Pads; pad++)
                    if (_plugged[pad]) return true;
                return false;
            }
            return IsPad(controllerNumber) && _plugged[controllerNumber];
        }

        // Any pad: the value of largest magnitude among the plugged-in pads.
        public static float GetAxis(XboxAxis axis)
        {
            var best = 0f;
            for (var pad = 1; pad <= Pads; pad++)
            {
                if (!_plugged[pad]) continue;
                var value = _axes[pad, (int)axis];
                if (Math.Abs(value) > Math.Abs(best)) best = value;
            }
            return best;
        }

        public static float GetAxis(XboxAxis axis, int controllerNumber)
        {
            if (controllerNumber == 0) return GetAxis(axis);
            return IsPluggedIn(controllerNumber) ? _axes[controllerNumber, (int)axis] : 0f;
        }

        public static bool GetButton(XboxButton button, int controllerNumber)
        {
            return OnPad(button, controllerNumber, Held);
        }

        // Down and Up are true only on the frame the button's state changed.
        public static bool GetButtonDown(XboxButton button)
        {
            return AnyPad(button, Down);
        }

        public static bool GetButtonDown(XboxButton button, int controllerNumber)
        {
            return OnPad(button, controllerNumber, Down);
        }

        public static bool GetButtonDown(XboxButton button, XboxController controller)
        {
            return GetButtonDown(button, (int)controller);
        }

        public static bool GetButtonUp(XboxButton button, int controllerNumber)
        {
            return OnPad(button, controllerNumber, Up);
        }

        // Host setters.
        public static void SetButton(int pad, XboxButton button, bool down)
        {
            if (IsPad(pad)) _current[pad, (int)button] = down;
        }

        public static void SetAxis(int pad, XboxAxis axis, float value)
        {
            if (IsPad(pad)) _axes[pad, (int)axis] = Math.Clamp(value, -1f, 1f);
        }

        public static void SetPluggedIn(int pad, bool pluggedIn)
        {
            if (IsPad(pad)) _plugged[pad] = pluggedIn;
        }

        internal static void EndFrame()
        {
            Array.Copy(_current, _previous, _current.Length);
        }

        internal static void Reset()
        {
            Array.Clear(_current, 0, _current.Length);
            Array.Clear(_previous, 0, _previous.Length);
            Array.Clear(_axes, 0, _axes.Length);
            _plugged[0] = false;
            for (var pad = 1; pad <= Pads; pad++) _plugged[pad] = true;
        }

        private static bool IsPad(int pad)
        {
            return pad >= 1 && pad <= Pads;
        }

        private static bool Held(int pad, int b) { return _current[pad, b]; }
        private static bool Down(int pad, int b) { return _current[pad, b] && !_previous[pad, b]; }
        private static bool Up(int pad, int b) { return !_current[pad, b] && _previous[pad, b]; }

        private static bool OnPad(XboxButton button, int controllerNumber, Func<int, int, bool> test)
        {
            if (controllerNumber == 0) return AnyPad(button, test);
            return IsPluggedIn(controllerNumber) && test(controllerNumber, (int)button);
        }

        private static bool AnyPad(XboxButton button, Func<int, int, bool> test)
        {
            for (var pad = 1; pad <= Pads; pad++)
                if (_plugged[pad] && test(pad, (int)button)) return true;
            return false;
        }
    }
}
