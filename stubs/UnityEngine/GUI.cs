// Stand-in for UnityEngine.GUI (immediate-mode GUI) as far as the game calls it: nothing is drawn; buttons are never pressed.
namespace UnityEngine
{
	public class GUI
	{
		private static int s_groups;

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static bool changed { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void BeginGroup(Rect position) { s_groups++; }
		public static void BeginGroup(Rect position, string text) { s_groups++; }
		public static void EndGroup() { if (s_groups > 0) s_groups--; }

		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, Texture image) { }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, Texture image) { return false; }
		/// <summary>
		/// Toggle hands back the value unchanged, so it never flips here; in Unity it returns the
		/// new state when the toggle is clicked.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text) { return value; }
	}
}
