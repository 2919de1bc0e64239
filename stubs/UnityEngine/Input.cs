// Stand-in for the Unity engine: Input (the host sets what is held) and KeyCode.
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
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304,
		RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
		static HashSet<KeyCode> sCur = new HashSet<KeyCode>(), sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>();
		static readonly bool[] sMouseHeld = new bool[3], sMouseCur = new bool[3], sMouseDown = new bool[3], sMouseUp = new bool[3];
		static string sTyped = "";

		// host side
		// Mouse0..Mouse2 hold the mouse buttons (so the host's `hold Mouse1` can drag)
		public static void SetKey(KeyCode key, bool held) { if (mouse_(key) >= 0) SetMouseButton(mouse_(key), held); else if (held) sHeld.Add(key); else sHeld.Remove(key); }
		public static void SetMouseButton(int button, bool held) { if (button >= 0 && button < 3) sMouseHeld[button] = held; }
		public static void TypeText(string text) { sTyped += text; }
		/// <summary>
		/// This has a setter so the host can place the pointer; in Unity, Input.mousePosition is
		/// read-only.
		/// </summary>
		public static Vector3 mousePosition { get; set; }

		// frame start: down/up from what is held now against the previous frame
		internal static void snapshot_()
		{
			var cur = new HashSet<KeyCode>(sHeld);
			sDown = new HashSet<KeyCode>(cur); sDown.ExceptWith(sCur);
			sUp = new HashSet<KeyCode>(sCur); sUp.ExceptWith(cur);
			sCur = cur;
			for (int i = 0; i < 3; i++) {
				sMouseDown[i] = sMouseHeld[i] && !sMouseCur[i];
				sMouseUp[i] = !sMouseHeld[i] && sMouseCur[i];
				sMouseCur[i] = sMouseHeld[i];
			}
			inputString = sTyped;
			sTyped = "";
		}
		internal static void reset_()
		{
			sHeld.Clear(); sCur.Clear(); sDown.Clear(); sUp.Clear();
			for (int i = 0; i < 3; i++) sMouseHeld[i] = sMouseCur[i] = sMouseDown[i] = sMouseUp[i] = false;
			sTyped = inputString = "";
			mousePosition = Vector3.zero;
		}

		static int mouse_(KeyCode key) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 ? key - KeyCode.Mouse0 : -1;
		public static bool GetKey(KeyCode key) => mouse_(key) >= 0 ? GetMouseButton(mouse_(key)) : sCur.Contains(key);
		public static bool GetKeyDown(KeyCode key) => mouse_(key) >= 0 ? GetMouseButtonDown(mouse_(key)) : sDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => mouse_(key) >= 0 ? GetMouseButtonUp(mouse_(key)) : sUp.Contains(key);
		public static bool GetMouseButton(int button) => button >= 0 && button < 3 && sMouseCur[button];
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && sMouseDown[button];
		public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && sMouseUp[button];
		public static bool anyKey => sCur.Count > 0 || sMouseCur[0] || sMouseCur[1] || sMouseCur[2];
		public static bool anyKeyDown => sDown.Count > 0 || sMouseDown[0] || sMouseDown[1] || sMouseDown[2];
		public static string inputString { get; private set; } = "";
	}
}
