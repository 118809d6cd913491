// Stand-in for UnityEngine.Texture, Texture2D and TextureFormat: sizes and pixels kept in memory,
// nothing drawn; PackTextures lays the textures out on shelves for real and returns their rectangles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT5 = 12
	}

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
	}

	public class Texture2D : Texture
	{
		private Color[] m_pixels;		// made on first use, so a large empty atlas costs nothing

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			this.format = format;
			mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
		}

		/// <summary>
		/// linear is ignored here; in Unity it marks the texture as holding linear rather than sRGB
		/// color data.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

		private static Texture2D s_white, s_black;

		private static Texture2D Filled(Color c)
		{
			Texture2D t = new Texture2D(4, 4);
			for (int i = 0; i < 16; i++) t.SetPixel(i % 4, i / 4, c);
			return t;
		}

		private Color[] Pixels()
		{
			if (m_pixels == null) m_pixels = new Color[Math.Max(0, m_width) * Math.Max(0, m_height)];
			return m_pixels;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			Pixels()[y * m_width + x] = color;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_pixels == null || m_width <= 0 || m_height <= 0) return new Color(0, 0, 0, 0);
			// Out-of-range coordinates are always clamped here; Unity clamps or repeats them by
			// the texture's wrap mode, which repeats by default.
			x = Math.Clamp(x, 0, m_width - 1);
			y = Math.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}

		/// <summary>
		/// These do nothing here; in Unity Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = null;
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		public Rect[] PackTextures(Texture2D[] textures, int padding) { return PackTextures(textures, padding, 2048, false); }

		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize) { return PackTextures(textures, padding, maximumAtlasSize, false); }

		// Shelf packing: tallest first, left to right in rows; the atlas grows by powers of two up to maximumAtlasSize, and
		// the textures are scaled down when they do not fit. Returns each texture's rectangle in 0..1 atlas coordinates.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			// makeNoLongerReadable is ignored and the pixels stay readable; Unity drops the CPU
			// copy of the atlas when it is true.
			int n = textures == null ? 0 : textures.Length;
			Rect[] result = new Rect[n];
			if (n == 0) { Resize(1, 1); return result; }
			if (maximumAtlasSize < 1) maximumAtlasSize = 1;
			int[] w = new int[n], h = new int[n];
			for (int i = 0; i < n; i++)
			{
				w[i] = textures[i] == null ? 0 : Math.Max(0, textures[i].width);
				h[i] = textures[i] == null ? 0 : Math.Max(0, textures[i].height);
			}
			int[] order = new int[n];
			for (int i = 0; i < n; i++) order[i] = i;
			Array.Sort(order, (a, b) => h[b] != h[a] ? h[b].CompareTo(h[a]) : a.CompareTo(b));

			float scale = 1f;
			int[] px = new int[n], py = new int[n], pw = new int[n], ph = new int[n];
			int atlasW = 1, atlasH = 1;
			for (int attempt = 0; attempt < 32; attempt++)
			{
				for (int i = 0; i < n; i++)
				{
					pw[i] = w[i] == 0 ? 0 : Math.Max(1, (int)(w[i] * scale));
					ph[i] = h[i] == 0 ? 0 : Math.Max(1, (int)(h[i] * scale));
				}
				bool fitted = false;
				for (atlasW = 1; atlasW <= maximumAtlasSize && !fitted; atlasW *= 2)
				{
					int used = Shelve(order, pw, ph, px, py, padding, atlasW);
					if (used < 0) continue;
					atlasH = 1;
					while (atlasH < used) atlasH *= 2;
					if (atlasH <= maximumAtlasSize && atlasH <= atlasW * 2) { fitted = true; break; }
				}
				if (fitted) break;
				scale *= 0.5f;
			}
			if (atlasW > maximumAtlasSize) atlasW = maximumAtlasSize;
			if (atlasH > maximumAtlasSize) atlasH = maximumAtlasSize;

			m_width = atlasW;
			m_height = atlasH;
			m_pixels = null;
			for (int i = 0; i < n; i++)
			{
				result[i] = new Rect((float)px[i] / atlasW, (float)py[i] / atlasH, (float)pw[i] / atlasW, (float)ph[i] / atlasH);
				Texture2D src = textures[i];
				if (src == null || src.m_pixels == null) continue;
				for (int y = 0; y < ph[i]; y++)
				{
					for (int x = 0; x < pw[i]; x++)
					{
						SetPixel(px[i] + x, py[i] + y, src.GetPixel(x * src.m_width / Math.Max(1, pw[i]), y * src.m_height / Math.Max(1, ph[i])));
					}
				}
			}
			return result;
		}

		// Places the rectangles in rows of the given width; returns the height used, or -1 when one is wider than the atlas.
		private static int Shelve(int[] order, int[] w, int[] h, int[] x, int[] y, int padding, int atlasW)
		{
			int cx = 0, cy = 0, rowH = 0;
			foreach (int i in order)
			{
				if (w[i] > atlasW) return -1;
				if (cx > 0 && cx + w[i] > atlasW)
				{
					cy += rowH + padding;
					cx = 0;
					rowH = 0;
				}
				x[i] = cx;
				y[i] = cy;
				cx += w[i] + padding;
				if (h[i] > rowH) rowH = h[i];
			}
			return cy + rowH;
		}
	}
}
