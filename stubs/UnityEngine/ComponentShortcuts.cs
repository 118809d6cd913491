// Stand-in for the Unity 4 component shortcuts of Component and GameObject (collider, rigidbody, renderer, audio, light,
// camera): each is GetComponent of that type on the same object.
namespace UnityEngine
{
	public partial class Component
	{
		public Collider collider { get { return Shortcut<Collider>(); } }
		public Rigidbody rigidbody { get { return Shortcut<Rigidbody>(); } }
		public Renderer renderer { get { return Shortcut<Renderer>(); } }
		public AudioSource audio { get { return Shortcut<AudioSource>(); } }
		public Light light { get { return Shortcut<Light>(); } }
		public Camera camera { get { return Shortcut<Camera>(); } }

		private T Shortcut<T>() where T : Component
		{
			return (object)m_gameObject == null ? null : m_gameObject.GetComponent<T>();
		}
	}

	public sealed partial class GameObject
	{
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}
}
