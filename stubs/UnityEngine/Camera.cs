// Stand-in for UnityEngine.Camera, CameraClearFlags and RenderTexture: nothing is rendered;
// a camera projects with a plain perspective (or orthographic) view from its transform, looking along its forward axis,
// over the screen size (UnityEngine.Screen) or its target texture.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		Nothing = 4
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		RGB565 = 4,
		ARGB4444 = 5,
		Default = 7
	}

	public class RenderTexture : Texture
	{
		private static RenderTexture s_active;

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool isCreated { get; private set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_width = width;
			m_height = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture active
		{
			get { return s_active; }
			set { s_active = value; }
		}

		/// <summary>
		/// Create only sets isCreated and always returns true, and Release only clears it; no
		/// texture memory is allocated or freed here, unlike Unity, where these create and free the
		/// texture's hardware resource.
		/// </summary>
		public bool Create() { isCreated = true; return true; }
		public void Release() { isCreated = false; }
	}

	public class Camera : Behaviour
	{
		private static readonly List<Camera> s_cameras = new List<Camera>();

		private float m_aspect = -1f;

		public Camera()
		{
			s_cameras.Add(this);
		}

		#region properties

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }
		/// <summary>
		/// Always zero in this stub, unlike Unity, which reports the camera's world-space speed
		/// from its movement between frames.
		/// </summary>
		public Vector3 velocity { get { return Vector3.zero; } }

		public float aspect
		{
			get
			{
				if (m_aspect > 0f) return m_aspect;
				float h = pixelHeight;
				return h > 0f ? pixelWidth / h : 16f / 9f;
			}
			set { m_aspect = value; }
		}

		public Rect pixelRect
		{
			get
			{
				float w, h;
				TargetSize(out w, out h);
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
			set
			{
				float w, h;
				TargetSize(out w, out h);
				rect = new Rect(w > 0f ? value.x / w : 0f, h > 0f ? value.y / h : 0f, w > 0f ? value.width / w : 1f, h > 0f ? value.height / h : 1f);
			}
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		#endregion

		#region cameras

		// The first enabled camera tagged MainCamera on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Live())
				{
					if (c.m_enabled && c.m_gameObject.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		public static Camera current { get { return null; } }

		private static IEnumerable<Camera> Live()
		{
			s_cameras.RemoveAll(c => c.m_destroyed);
			foreach (Camera c in s_cameras.ToArray())
			{
				if ((object)c.m_gameObject != null && c.m_gameObject.m_live && c.m_gameObject.activeInHierarchy) yield return c;
			}
		}

		#endregion

		#region projection

		// The screen (or target texture) in pixels.
		private void TargetSize(out float w, out float h)
		{
			if (targetTexture != null)
			{
				w = targetTexture.width;
				h = targetTexture.height;
				return;
			}
			ScreenSize(out w, out h);
		}

		internal static void ScreenSize(out float w, out float h)
		{
			w = Screen.width;
			h = Screen.height;
			if (w <= 0f || h <= 0f) { w = 1280f; h = 720f; }
		}

		// Half the view's width and height at distance 1 (perspective) or in world units (orthographic).
		private void HalfExtents(out float hx, out float hy)
		{
			if (orthographic)
			{
				hy = orthographicSize;
				hx = hy * aspect;
				return;
			}
			hy = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			hx = hy * aspect;
		}

		// x, y in 0..1 across the view, z the distance in front of the camera along its forward axis.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hx, hy;
			HalfExtents(out hx, out hy);
			float z = local.z;
			if (orthographic) return new Vector3(0.5f + local.x / (2f * hx), 0.5f + local.y / (2f * hy), z);
			float d = Math.Abs(z) < 1e-6f ? 1e-6f : z;
			return new Vector3(0.5f + local.x / (2f * hx * d), 0.5f + local.y / (2f * hy * d), z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hx, hy;
			HalfExtents(out hx, out hy);
			float z = position.z;
			Vector3 local = orthographic
				? new Vector3((position.x - 0.5f) * 2f * hx, (position.y - 0.5f) * 2f * hy, z)
				: new Vector3((position.x - 0.5f) * 2f * hx * z, (position.y - 0.5f) * 2f * hy * z, z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width > 0f ? (position.x - r.x) / r.width : 0f, r.height > 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		// From the near plane through the point, away from the camera.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		#endregion

		#region rendering (nothing is drawn)

		public void CopyFrom(Camera other)
		{
			if (other == null) return;
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			rect = other.rect;
			targetTexture = other.targetTexture;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		#endregion
	}
}
