// Stand-in for the Unity engine (UnityEngine): Input (keys, buttons, axes, mouse, touches, gyroscope), Touch,
// TouchPhase, KeyCode and Gyroscope. It reads what the host or a test sets; the Down/Up forms hold for the one
// frame after a change. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
		Help = 315, Print, SysReq, Break, Menu,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
		JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
		JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	// A finger on the screen; position in pixels, y up. Tests and the host build them with the constructor.
	public struct Touch
	{
		public int fingerId, tapCount;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
		public Touch(int fingerId, Vector2 position, TouchPhase phase, int tapCount = 1, Vector2 deltaPosition = default(Vector2))
		{
			this.fingerId = fingerId; this.position = position; this.phase = phase; this.tapCount = tapCount;
			// deltaTime is fixed at 0.02 here for every touch, while Unity reports the time since
			// the touch's values last changed.
			this.deltaPosition = deltaPosition; deltaTime = 0.02f;
		}
	}

	// Values the host or a test sets.
	public class Gyroscope
	{
		public Quaternion attitude = Quaternion.identity;
		public Vector3 rotationRateUnbiased;
		public bool enabled;
	}

	public class Input
	{
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static List<Touch> touchList = new List<Touch>();
		static bool touchesFresh;
		static Dictionary<string, KeyCode> names;

		// The keys each virtual button follows besides SetButton (Unity's defaults, and plain choices for this game's own).
		static readonly Dictionary<string, KeyCode[]> buttonKeys = new Dictionary<string, KeyCode[]>
		{
			{ "Fire1", new[] { KeyCode.Mouse0, KeyCode.LeftControl } }, { "Fire2", new[] { KeyCode.Mouse1, KeyCode.LeftAlt } },
			{ "Fire3", new[] { KeyCode.Mouse2 } }, { "Jump", new[] { KeyCode.Space } }, { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter } },
			{ "Cancel", new[] { KeyCode.Escape } }, { "Action", new[] { KeyCode.E } }, { "Crouch", new[] { KeyCode.C } },
			{ "Reload", new[] { KeyCode.R } }, { "Zoom", new[] { KeyCode.Z } }, { "DownSight", new[] { KeyCode.Q } },
			{ "LaserSight", new[] { KeyCode.L } }, { "BurstMode", new[] { KeyCode.B } }, { "Camera", new[] { KeyCode.V } },
			{ "DropWeapon", new[] { KeyCode.G } }, { "NextItem", new[] { KeyCode.RightBracket } }, { "PreviousItem", new[] { KeyCode.LeftBracket } },
			{ "ShowInventory", new[] { KeyCode.I } }, { "UseInventory", new[] { KeyCode.U } }, { "ShowTask", new[] { KeyCode.T } },
			{ "SwitchWeapon", new[] { KeyCode.Tab } },
		};

		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static Gyroscope gyro = new Gyroscope();
		public static bool touchSupported;

		// Host/test side.
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetKey(string name, bool down) { SetKey(Key(name), down); }
		public static void SetButton(string buttonName, bool down) { if (down) buttons.Add(buttonName); else buttons.Remove(buttonName); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
		// The touches of the next frame as given; later frames turn Began/Moved into Stationary and drop Ended/Canceled.
		// A single touch also moves the mouse position, as on a touch device.
		public static void SetTouches(params Touch[] touches)
		{
			touchList = new List<Touch>(touches ?? new Touch[0]);
			touchesFresh = true;
			if (touchList.Count > 0) mousePosition = touchList[0].position;
		}
		public static void Reset()
		{
			keys.Clear(); lastKeys.Clear(); keysDown.Clear(); keysUp.Clear();
			buttons.Clear(); lastButtons.Clear(); buttonsDown.Clear(); buttonsUp.Clear();
			axes.Clear(); touchList.Clear(); touchesFresh = false;
			mousePosition = acceleration = Vector3.zero; gyro = new Gyroscope(); touchSupported = false;
		}

		internal static void NextFrame()
		{
			keysDown = new HashSet<KeyCode>(keys); keysDown.ExceptWith(lastKeys);
			keysUp = new HashSet<KeyCode>(lastKeys); keysUp.ExceptWith(keys);
			lastKeys = new HashSet<KeyCode>(keys);
			HashSet<string> now = HeldButtons();
			buttonsDown = new HashSet<string>(now); buttonsDown.ExceptWith(lastButtons);
			buttonsUp = new HashSet<string>(lastButtons); buttonsUp.ExceptWith(now);
			lastButtons = now;
			if (!touchesFresh)
			{
				touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
				for (int i = 0; i < touchList.Count; i++) { Touch t = touchList[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touchList[i] = t; }
			}
			touchesFresh = false;
		}

		static HashSet<string> HeldButtons()
		{
			HashSet<string> now = new HashSet<string>(buttons);
			foreach (KeyValuePair<string, KeyCode[]> b in buttonKeys) foreach (KeyCode k in b.Value) if (keys.Contains(k)) now.Add(b.Key);
			return now;
		}

		// Unity's key names: "a", "1", "[1]", "[+]", "up", "left shift", "f1", "mouse 0", "joystick button 0", ";" ...
		static KeyCode Key(string name)
		{
			if (names == null)
			{
				names = new Dictionary<string, KeyCode>();
				foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) names[KeyName(k)] = k;
			}
			KeyCode key;
			if (name != null && names.TryGetValue(name.ToLowerInvariant(), out key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		static string KeyName(KeyCode k)
		{
			int v = (int)k;
			if (v > 32 && v < 127) return ((char)v).ToString();
			if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) return "[" + (v - 256) + "]";
			if (k >= KeyCode.F1 && k <= KeyCode.F15) return "f" + (v - 281);
			if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) return "mouse " + (v - 323);
			if (k >= KeyCode.JoystickButton0) return "joystick button " + (v - 330);
			switch (k)
			{
				case KeyCode.KeypadPeriod: return "[.]";
				case KeyCode.KeypadDivide: return "[/]";
				case KeyCode.KeypadMultiply: return "[*]";
				case KeyCode.KeypadMinus: return "[-]";
				case KeyCode.KeypadPlus: return "[+]";
				case KeyCode.KeypadEnter: return "enter";
				case KeyCode.KeypadEquals: return "equals";
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.RightArrow: return "right";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.PageUp: return "page up";
				case KeyCode.PageDown: return "page down";
				case KeyCode.CapsLock: return "caps lock";
				case KeyCode.ScrollLock: return "scroll lock";
				case KeyCode.RightShift: return "right shift";
				case KeyCode.LeftShift: return "left shift";
				case KeyCode.RightControl: return "right ctrl";
				case KeyCode.LeftControl: return "left ctrl";
				case KeyCode.RightAlt: return "right alt";
				case KeyCode.LeftAlt: return "left alt";
				case KeyCode.RightCommand: return "right cmd";
				case KeyCode.LeftCommand: return "left cmd";
				case KeyCode.LeftWindows: return "left super";
				case KeyCode.RightWindows: return "right super";
				case KeyCode.AltGr: return "alt gr";
				case KeyCode.SysReq: return "sys req";
			}
			return k.ToString().ToLowerInvariant();
		}

		public static bool GetKey(string name) { return keys.Contains(Key(name)); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyDown(string name) { return keysDown.Contains(Key(name)); }

		/// <summary>
		/// An unknown button name gives false here, both in GetButton and in GetButtonDown, unlike
		/// Unity, which throws an ArgumentException for a button that is not set up in the input
		/// manager.
		/// </summary>
		public static bool GetButton(string buttonName) { return HeldButtons().Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }

		public static bool GetMouseButton(int button) { return keys.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return keysDown.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return keysUp.Contains(KeyCode.Mouse0 + button); }

		public static bool anyKeyDown { get { return keysDown.Count > 0 || buttonsDown.Count > 0; } }

		// A set value wins; "Horizontal" and "Vertical" otherwise follow the arrows and WASD. No smoothing.
		public static float GetAxis(string axisName)
		{
			float v;
			if (axes.TryGetValue(axisName, out v) && v != 0) return v;
			if (axisName == "Horizontal") return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical") return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
			// An axis name that was never set gives 0 here. Unity throws an ArgumentException for
			// an axis that is not set up, and its mouse axes follow the mouse, which these only do
			// through SetAxis.
			return 0;
		}
		static float Pair(KeyCode a, KeyCode b) { return keys.Contains(a) || keys.Contains(b) ? 1 : 0; }

		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
	}
}
