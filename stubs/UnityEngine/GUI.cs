// Stand-in for the Unity engine: immediate GUI that records what was drawn and answers mouse presses and typing.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		// what the last OnGUI pass drew, one line per call, and its absolute rect (y down)
		public static List<string> Drawn = new List<string>();
		public static List<Rect> DrawnRects = new List<Rect>();
		public static Color color { get; set; } = Color.white;

		static Vector2 sOffset;
		static string sFocused = "", sNextName;
		static int sAutoId;
		static bool sFieldHit;

		internal static void begin_() { Drawn.Clear(); DrawnRects.Clear(); sOffset = Vector2.zero; sNextName = null; sAutoId = 0; sFieldHit = false; }
		// a press outside every text field clears the keyboard focus
		internal static void end_() { if (Input.GetMouseButtonDown(0) && !sFieldHit) sFocused = ""; }
		internal static void reset_() { begin_(); sFocused = ""; color = Color.white; }

		static Rect record_(string kind, string text, Rect rect)
		{
			var abs = new Rect(rect.x + sOffset.x, rect.y + sOffset.y, rect.width, rect.height);
			Drawn.Add(kind + ": " + text);
			DrawnRects.Add(abs);
			return abs;
		}
		static bool pressed_(Rect abs)
		{
			if (!Input.GetMouseButtonDown(0)) return false;
			var m = Input.mousePosition;
			return abs.Contains(new Vector2(m.x, Screen.height - m.y));
		}
		static string controlName_()
		{
			string name = string.IsNullOrEmpty(sNextName) ? "Control" + sAutoId : sNextName;
			sAutoId++;
			sNextName = null;
			return name;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			record_("Window", text, clientRect);
			var old = sOffset;
			sOffset = new Vector2(old.x + clientRect.x, old.y + clientRect.y);
			try { func?.Invoke(id); } finally { sOffset = old; }
			return clientRect;
		}
		/// <summary>
		/// This does nothing, so a window is never moved by dragging and Window always returns the
		/// rect it was given; in Unity, DragWindow lets the user drag the window and Window returns
		/// the moved rect.
		/// </summary>
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }

		public static void Label(Rect position, string text) { record_("Label", text, position); }
		public static void Box(Rect position, string text) { record_("Box", text, position); }
		public static void Box(Rect position, Texture image) { record_("Box", (object)image == null ? "" : image.name, position); }
		public static void DrawTexture(Rect position, Texture image) { record_("DrawTexture", (object)image == null ? "" : image.name, position); }

		/// <summary>
		/// This returns true on the frame the left button goes down inside the rect; in Unity, a
		/// button reports its click when the press is released over it.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			controlName_();
			return pressed_(record_("Button", text, position));
		}
		/// <summary>
		/// This flips on the frame of the press; Unity's toggle, like its button, reacts on
		/// release.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text)
		{
			controlName_();
			var abs = new Rect(position.x + sOffset.x, position.y + sOffset.y, position.width, position.height);
			if (pressed_(abs)) value = !value;
			record_("Toggle", text + "=" + value, position);
			return value;
		}

		public static string TextField(Rect position, string text) => TextField(position, text, -1);
		public static string TextField(Rect position, string text, int maxLength)
		{
			string name = controlName_();
			var abs = new Rect(position.x + sOffset.x, position.y + sOffset.y, position.width, position.height);
			text = text ?? "";
			if (pressed_(abs)) { sFocused = name; sFieldHit = true; }
			if (sFocused == name) {
				foreach (char ch in Input.inputString) {
					if (ch == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
					else if (ch != '\n' && ch != '\r') text += ch;
				}
				if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
			}
			record_("TextField", text, position);
			return text;
		}

		public static void SetNextControlName(string name) { sNextName = name; }
		public static string GetNameOfFocusedControl() => sFocused;
		public static void FocusControl(string name) { sFocused = name ?? ""; }
	}
}
