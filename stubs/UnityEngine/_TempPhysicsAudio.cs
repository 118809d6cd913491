// TEMPORARY stand-ins, to be deleted when the engine's physics, camera, light and audio stand-ins are merged: the minimal
// Collider, BoxCollider, Camera, Light, LightShadows, AudioSource, AudioListener, Physics.RaycastAll/RaycastHit and the
// Unity 4 shortcuts Component.collider/audio that the settings and UI scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component
	{
		public Collider collider { get { return (object)m_gameObject == null ? null : m_gameObject.GetComponent<Collider>(); } }
		public AudioSource audio { get { return (object)m_gameObject == null ? null : m_gameObject.GetComponent<AudioSource>(); } }
	}

	public class Collider : Component
	{
		public bool enabled
		{
			get { return m_enabled; }
			set { SetEnabledState(value); }
		}

		public bool isTrigger { get; set; }

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 e = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return b;
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider col in Object.FindObjectsOfType<Collider>())
			{
				if (!col.enabled || ((1 << col.gameObject.layer) & layerMask) == 0) continue;
				float d;
				if (col.bounds.IntersectRay(ray, out d) && d <= distance)
					hits.Add(new RaycastHit { collider = col, point = ray.GetPoint(d), distance = d });
			}
			return hits.ToArray();
		}
	}

	public class Camera : Behaviour
	{
		public int cullingMask { get; set; } = -1;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;

		public static Camera main
		{
			get
			{
				foreach (Camera cam in Object.FindObjectsOfType<Camera>())
				{
					if (cam.enabled && cam.CompareTag("MainCamera")) return cam;
				}
				return null;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = position.x - Screen.width * 0.5f;
			float y = position.y - Screen.height * 0.5f;
			if (orthographic)
			{
				float unit = orthographicSize * 2f / Screen.height;
				return new Ray(transform.TransformPoint(new Vector3(x * unit, y * unit, 0f)), transform.forward);
			}
			float focal = Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, focal)));
		}
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}

	public class Light : Behaviour
	{
		public int cullingMask { get; set; } = -1;
		public LightShadows shadows { get; set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		private float m_endTime = -1f;

		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;

		public bool isPlaying { get { return m_endTime >= 0f && (loop || Time.time < m_endTime); } }

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			m_endTime = Time.time + delay + (clip != null ? clip.length : 0f);
		}

		public void Stop() { m_endTime = -1f; }
	}
}
