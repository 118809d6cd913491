// Stand-in for UnityEngine.Sprite: a rectangle of a texture, kept, not drawn.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>
		/// Keeps Create's 0..1 pivot; Unity reports pivot in pixels.
		/// </summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = pivot;
			s.pixelsPerUnit = pixelsPerUnit;
			if (texture != null) s.name = texture.name;
			return s;
		}
	}
}
