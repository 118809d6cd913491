// Stand-in for UnityEngine.Cursor and CursorMode/CursorLockMode: keeps the cursor texture, visibility and lock state.
namespace UnityEngine
{
	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public class Cursor
	{
		public static Texture2D texture { get; private set; }
		public static Vector2 hotspot { get; private set; }
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			Cursor.texture = texture;
			Cursor.hotspot = hotspot;
		}
	}
}
