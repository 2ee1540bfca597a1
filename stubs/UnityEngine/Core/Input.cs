// Stand-in for Unity's legacy Input: no device is read; a host or test sets the state (Input.SetKey, SetMouseButton, SetAxis, SetButton ...), and each frame turns it into Down/Up edges.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldPrev = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, KeyCode[]> buttonKeys = new Dictionary<string, KeyCode[]>();
        static readonly HashSet<string> buttonsHeld = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static readonly HashSet<string> buttonsPrev = new HashSet<string>();
        static readonly List<Touch> touches = new List<Touch>();
        static string typed = "", typedPending = "";

        static Input()
        {
            DefineDefaults();
            Player.FrameStarted += NextFrame;
        }

        static void DefineDefaults()
        {
            buttonKeys.Clear();
            foreach (var axis in new[] { "Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel" })
                buttonKeys[axis] = new KeyCode[0];
            buttonKeys["Horizontal"] = new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D };
            buttonKeys["Vertical"] = new[] { KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W };
            buttonKeys["Fire1"] = new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
            buttonKeys["Fire2"] = new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
            buttonKeys["Fire3"] = new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
            buttonKeys["Jump"] = new[] { KeyCode.Space };
            buttonKeys["Submit"] = new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
            buttonKeys["Cancel"] = new[] { KeyCode.Escape };
        }

        public static void DefineButton(string buttonName, params KeyCode[] keys)
        {
            buttonKeys[buttonName] = keys;
        }

        public static Vector3 mousePosition { get; set; }

        public static Vector2 mouseScrollDelta { get; set; }

        public static bool mousePresent { get; set; } = true;

        public static bool touchSupported { get; set; }

        public static bool multiTouchEnabled { get; set; }

        public static bool simulateMouseWithTouches { get; set; }

        public static string compositionString { get; set; } = "";

        public static IMECompositionMode imeCompositionMode { get; set; }

        public static Vector2 compositionCursorPos { get; set; }

        public static string inputString
        {
            get { return typed; }
        }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch[] touchesArray
        {
            get { return touches.ToArray(); }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool anyKey
        {
            get { return held.Count > 0 || buttonsHeld.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return down.Count > 0 || buttonsDown.Count > 0; }
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
                held.Add(key);
            else
                held.Remove(key);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            SetKey(KeyCode.Mouse0 + button, pressed);
        }

        public static void SetAxis(string axisName, float value)
        {
            Check(axisName);
            axes[axisName] = value;
        }

        public static void SetButton(string buttonName, bool pressed)
        {
            if (!buttonKeys.ContainsKey(buttonName))
                buttonKeys[buttonName] = new KeyCode[0];
            if (pressed)
                buttonsHeld.Add(buttonName);
            else
                buttonsHeld.Remove(buttonName);
        }

        public static void Type(string text)
        {
            typedPending += text;
        }

        public static void SetTouches(params Touch[] current)
        {
            touches.Clear();
            touches.AddRange(current);
        }

        static void NextFrame()
        {
            down.Clear();
            up.Clear();
            down.UnionWith(held.Except(heldPrev));
            up.UnionWith(heldPrev.Except(held));
            heldPrev.Clear();
            heldPrev.UnionWith(held);
            var pressed = new HashSet<string>(buttonsHeld.Concat(buttonKeys.Where(b => b.Value.Any(held.Contains)).Select(b => b.Key)));
            buttonsDown.Clear();
            buttonsUp.Clear();
            buttonsDown.UnionWith(pressed.Except(buttonsPrev));
            buttonsUp.UnionWith(buttonsPrev.Except(pressed));
            buttonsPrev.Clear();
            buttonsPrev.UnionWith(pressed);
            typed = typedPending;
            typedPending = "";
        }

        public static void ResetInputAxes()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            heldPrev.Clear();
            axes.Clear();
            buttonsHeld.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
            buttonsPrev.Clear();
            touches.Clear();
            typed = typedPending = "";
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }

        public static bool GetKey(KeyCode key)
        {
            return heldPrev.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetKey(string name)
        {
            return GetKey(KeyFromName(name));
        }

        public static bool GetKeyDown(string name)
        {
            return GetKeyDown(KeyFromName(name));
        }

        public static bool GetKeyUp(string name)
        {
            return GetKeyUp(KeyFromName(name));
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            Check(axisName);
            if (axes.TryGetValue(axisName, out var v))
                return v;
            if (axisName == "Mouse ScrollWheel")
                return mouseScrollDelta.y * 0.1f;
            var keys = buttonKeys[axisName];
            // Key pairs give their value at once, with no gravity or sensitivity smoothing as in
            // Unity; with Left and Right both held, Horizontal gives 1 - 1 = 0.
            if (keys.Length >= 2)
            {
                float value = 0f;
                for (int i = 0; i + 1 < keys.Length; i += 2)
                    value += (GetKey(keys[i + 1]) ? 1f : 0f) - (GetKey(keys[i]) ? 1f : 0f);
                return Math.Max(-1f, Math.Min(1f, value));
            }
            // Mouse X and Mouse Y land here with no keys bound, so they give 0 unless a value was
            // set with SetAxis; Unity gives the mouse movement for them.
            return GetButton(axisName) ? 1f : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            float v = GetAxis(axisName);
            // Only the sign of GetAxis is kept, so SetAxis("Horizontal", 0.3f) reads 1 here;
            // Unity's GetAxisRaw gives the unsmoothed value itself, which for analog input can lie
            // between -1 and 1.
            return v > 0f ? 1f : v < 0f ? -1f : 0f;
        }

        public static bool GetButton(string buttonName)
        {
            Check(buttonName);
            return buttonsPrev.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            Check(buttonName);
            return buttonsDown.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            Check(buttonName);
            return buttonsUp.Contains(buttonName);
        }

        static void Check(string name)
        {
            if (name == null || !buttonKeys.ContainsKey(name))
                throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
        }

        static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            switch (n)
            {
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                case "left cmd": return KeyCode.LeftCommand;
                case "right cmd": return KeyCode.RightCommand;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
            }
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9')
                return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1]))
                return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int b))
                return KeyCode.Mouse0 + b;
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z')
                return KeyCode.A + (n[0] - 'a');
            if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode key))
                return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public enum IMECompositionMode
    {
        Auto,
        On,
        Off
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public float deltaTime { get; set; }

        public int tapCount { get; set; }

        public TouchPhase phase { get; set; }
    }
}
