// Stand-in for UnityEngine.Input: key, mouse-button and mouse-position state that the host sets between frames
// (SetKey, with a mouse button as KeyCode.Mouse0 + button, and SetMousePosition); the scroll wheel stays at 0.
// "Down"/"Up" hold during the one frame after the change.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		private static readonly StringBuilder s_typed = new StringBuilder();
		private static Vector3 s_mousePosition;
		private static Vector3 s_lastMousePosition;
		private static Vector3 s_mouseDelta;
		private static float s_scroll;
		private static Dictionary<string, KeyCode> s_names;

		#region host side

		// Presses (down = true) or releases a key; a mouse button is KeyCode.Mouse0 + button.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				if (!s_held.Add(key)) return;
				s_down.Add(key);
				char ch = KeyChar(key);
				if (ch != '\0') s_typed.Append(ch);
			}
			else
			{
				if (!s_held.Remove(key)) return;
				s_up.Add(key);
			}
		}

		// Screen pixels, origin at the bottom left as in Unity.
		public static void SetMousePosition(Vector3 position)
		{
			s_mousePosition = position;
		}

		internal static void BeginFrame()
		{
			s_mouseDelta = s_mousePosition - s_lastMousePosition;
		}

		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
			s_typed.Length = 0;
			s_scroll = 0f;
			s_lastMousePosition = s_mousePosition;
			s_mouseDelta = Vector3.zero;
		}

		internal static void Reset()
		{
			s_held.Clear();
			EndFrame();
			s_mousePosition = Vector3.zero;
			s_lastMousePosition = Vector3.zero;
		}

		#endregion

		#region keys

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

		public static bool GetKey(string name) { return s_held.Contains(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return s_down.Contains(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return s_up.Contains(KeyFromName(name)); }

		public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return s_up.Contains(KeyCode.Mouse0 + button); }

		public static Vector3 mousePosition { get { return s_mousePosition; } }

		#endregion

		#region axes and buttons

		/// <summary>
		/// GetAxis returns the raw value, so keyboard axes jump straight to -1, 0 or 1 with no
		/// smoothing; Unity eases them toward the target using the axis gravity and sensitivity.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		/// <summary>
		/// The axis and button names and their keys are fixed in code to a default-style set,
		/// whereas Unity reads them from the project's input settings; a name outside this set
		/// throws here even if a project defines it.
		/// </summary>
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Pair(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
				case "Vertical": return Pair(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
				case "Mouse X": return s_mouseDelta.x * 0.1f;
				case "Mouse Y": return s_mouseDelta.y * 0.1f;
				case "Mouse ScrollWheel": return s_scroll;
				case "Fire1":
				case "Fire2":
				case "Fire3":
				case "Jump":
				case "Submit":
				case "Cancel": return GetButton(axisName) ? 1f : 0f;
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		private static float Pair(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
		{
			float v = 0f;
			if (s_held.Contains(plus) || s_held.Contains(plus2)) v += 1f;
			if (s_held.Contains(minus) || s_held.Contains(minus2)) v -= 1f;
			return v;
		}

		private static KeyCode[] ButtonKeys(string buttonName)
		{
			switch (buttonName)
			{
				case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
				case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
				case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
				case "Jump": return new[] { KeyCode.Space };
				case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
				case "Cancel": return new[] { KeyCode.Escape };
			}
			throw new ArgumentException("Input Button " + buttonName + " is not setup.");
		}

		private static bool Any(HashSet<KeyCode> set, string buttonName)
		{
			foreach (KeyCode k in ButtonKeys(buttonName))
			{
				if (set.Contains(k)) return true;
			}
			return false;
		}

		public static bool GetButton(string buttonName) { return Any(s_held, buttonName); }

		#endregion

		#region key names

		private static char KeyChar(KeyCode key)
		{
			bool shift = s_held.Contains(KeyCode.LeftShift) || s_held.Contains(KeyCode.RightShift);
			if (key >= KeyCode.A && key <= KeyCode.Z)
			{
				char c = (char)('a' + (key - KeyCode.A));
				return shift ? char.ToUpperInvariant(c) : c;
			}
			if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return (char)('0' + (key - KeyCode.Alpha0));
			if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9) return (char)('0' + (key - KeyCode.Keypad0));
			if (key == KeyCode.Backspace) return '\b';
			if (key == KeyCode.Return || key == KeyCode.KeypadEnter) return '\n';
			if ((int)key >= 32 && (int)key < 127) return (char)(int)key;
			return '\0';
		}

		// Unity's key names: "a", "1", "[1]", "up", "left shift", "mouse 0", "page up", "f1", ….
		private static KeyCode KeyFromName(string name)
		{
			if (s_names == null)
			{
				Dictionary<string, KeyCode> n = new Dictionary<string, KeyCode>();
				for (KeyCode k = KeyCode.A; k <= KeyCode.Z; k++) n[((char)('a' + (k - KeyCode.A))).ToString()] = k;
				for (int i = 0; i < 10; i++)
				{
					n[i.ToString()] = KeyCode.Alpha0 + i;
					n["[" + i + "]"] = KeyCode.Keypad0 + i;
				}
				for (int i = 1; i <= 15; i++) n["f" + i] = KeyCode.F1 + (i - 1);
				for (int i = 0; i < 7; i++) n["mouse " + i] = KeyCode.Mouse0 + i;
				for (int i = 0; i < 20; i++) n["joystick button " + i] = KeyCode.JoystickButton0 + i;
				n["[.]"] = KeyCode.KeypadPeriod; n["[/]"] = KeyCode.KeypadDivide; n["[*]"] = KeyCode.KeypadMultiply;
				n["[-]"] = KeyCode.KeypadMinus; n["[+]"] = KeyCode.KeypadPlus; n["enter"] = KeyCode.KeypadEnter; n["equals"] = KeyCode.KeypadEquals;
				n["up"] = KeyCode.UpArrow; n["down"] = KeyCode.DownArrow; n["left"] = KeyCode.LeftArrow; n["right"] = KeyCode.RightArrow;
				n["insert"] = KeyCode.Insert; n["home"] = KeyCode.Home; n["end"] = KeyCode.End; n["page up"] = KeyCode.PageUp; n["page down"] = KeyCode.PageDown;
				n["backspace"] = KeyCode.Backspace; n["tab"] = KeyCode.Tab; n["clear"] = KeyCode.Clear; n["return"] = KeyCode.Return;
				n["pause"] = KeyCode.Pause; n["escape"] = KeyCode.Escape; n["space"] = KeyCode.Space; n["delete"] = KeyCode.Delete;
				n["numlock"] = KeyCode.Numlock; n["caps lock"] = KeyCode.CapsLock; n["scroll lock"] = KeyCode.ScrollLock;
				n["right shift"] = KeyCode.RightShift; n["left shift"] = KeyCode.LeftShift; n["right ctrl"] = KeyCode.RightControl;
				n["left ctrl"] = KeyCode.LeftControl; n["right alt"] = KeyCode.RightAlt; n["left alt"] = KeyCode.LeftAlt;
				n["right cmd"] = KeyCode.RightCommand; n["left cmd"] = KeyCode.LeftCommand; n["alt gr"] = KeyCode.AltGr;
				n["help"] = KeyCode.Help; n["print screen"] = KeyCode.Print; n["sys req"] = KeyCode.SysReq; n["break"] = KeyCode.Break; n["menu"] = KeyCode.Menu;
				foreach (char c in "!\"#$&'()*+,-./:;<=>?@[\\]^_`") n[c.ToString()] = (KeyCode)c;
				s_names = n;
			}
			KeyCode key;
			if (name != null && s_names.TryGetValue(name.ToLowerInvariant(), out key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		#endregion
	}
}
