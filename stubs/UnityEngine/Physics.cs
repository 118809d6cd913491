// Stand-in for UnityEngine.Physics and RaycastHit: ray, sphere, line and overlap queries answered from the shapes of the
// enabled colliders on active objects (see Collider.cs) whose layer is in the mask. As in Unity's defaults, triggers are hit,
// the default mask is every layer but Ignore Raycast, and a ray that starts inside a collider does not hit that collider.
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		private Vector3 m_Point;
		private Vector3 m_Normal;
		private float m_Distance;
		private Collider m_Collider;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
		}

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		/// <summary>
		/// Gives the collider's own transform even when a Rigidbody is attached, unlike Unity,
		/// which gives the Rigidbody's transform in that case.
		/// </summary>
		public Transform transform { get { return (object)m_Collider == null ? null : m_Collider.transform; } }
		public Rigidbody rigidbody { get { return (object)m_Collider == null ? null : m_Collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		// Kept for the game's settings; the stand-in's answers do not depend on them.
		public static float sleepVelocity { get; set; } = 0.14f;
		public static float sleepAngularVelocity { get; set; } = 0.14f;
		public static float maxAngularVelocity { get; set; } = 7f;
		public static int solverIterationCount { get; set; } = 6;

		#region Raycast

		public static bool Raycast(Vector3 origin, Vector3 direction)
		{
			RaycastHit hit;
			return PhysicsWorld.RaycastFirst(origin, direction, Mathf.Infinity, DefaultRaycastLayers, 0f, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
		{
			RaycastHit hit;
			return PhysicsWorld.RaycastFirst(origin, direction, distance, DefaultRaycastLayers, 0f, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return PhysicsWorld.RaycastFirst(origin, direction, distance, layerMask, 0f, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return PhysicsWorld.RaycastFirst(origin, direction, Mathf.Infinity, DefaultRaycastLayers, 0f, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return PhysicsWorld.RaycastFirst(origin, direction, distance, DefaultRaycastLayers, 0f, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return PhysicsWorld.RaycastFirst(origin, direction, distance, layerMask, 0f, out hitInfo);
		}

		public static bool Raycast(Ray ray)
		{
			return Raycast(ray.origin, ray.direction);
		}

		public static bool Raycast(Ray ray, float distance)
		{
			return Raycast(ray.origin, ray.direction, distance);
		}

		public static bool Raycast(Ray ray, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		#endregion

		#region RaycastAll

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
		{
			return PhysicsWorld.RaycastEvery(origin, direction, Mathf.Infinity, DefaultRaycastLayers, 0f);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
		{
			return PhysicsWorld.RaycastEvery(origin, direction, distance, DefaultRaycastLayers, 0f);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask)
		{
			return PhysicsWorld.RaycastEvery(origin, direction, distance, layermask, 0f);
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray.origin, ray.direction);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			return RaycastAll(ray.origin, ray.direction, distance);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			return RaycastAll(ray.origin, ray.direction, distance, layerMask);
		}

		#endregion

		#region Linecast

		public static bool Linecast(Vector3 start, Vector3 end)
		{
			return Linecast(start, end, DefaultRaycastLayers);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			return Linecast(start, end, out hitInfo, DefaultRaycastLayers);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			Vector3 d = end - start;
			return PhysicsWorld.RaycastFirst(start, d, d.magnitude, layerMask, 0f, out hitInfo);
		}

		#endregion

		#region SphereCast

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo)
		{
			return PhysicsWorld.RaycastFirst(origin, direction, Mathf.Infinity, DefaultRaycastLayers, Math.Max(0f, radius), out hitInfo);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return PhysicsWorld.RaycastFirst(origin, direction, distance, DefaultRaycastLayers, Math.Max(0f, radius), out hitInfo);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return PhysicsWorld.RaycastFirst(origin, direction, distance, layerMask, Math.Max(0f, radius), out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius)
		{
			RaycastHit hit;
			return SphereCast(ray.origin, radius, ray.direction, out hit);
		}

		public static bool SphereCast(Ray ray, float radius, float distance)
		{
			RaycastHit hit;
			return SphereCast(ray.origin, radius, ray.direction, out hit, distance);
		}

		public static bool SphereCast(Ray ray, float radius, float distance, int layerMask)
		{
			RaycastHit hit;
			return SphereCast(ray.origin, radius, ray.direction, out hit, distance, layerMask);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo)
		{
			return SphereCast(ray.origin, radius, ray.direction, out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance)
		{
			return SphereCast(ray.origin, radius, ray.direction, out hitInfo, distance);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return SphereCast(ray.origin, radius, ray.direction, out hitInfo, distance, layerMask);
		}

		#endregion

		#region overlap

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return PhysicsWorld.OverlapSphere(position, radius, AllLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return PhysicsWorld.OverlapSphere(position, radius, layerMask);
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius)
		{
			return CheckCapsule(start, end, radius, DefaultRaycastLayers);
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layermask)
		{
			return PhysicsWorld.OverlapCapsule(start, end, radius, layermask).Length > 0;
		}

		public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers)
		{
			return PhysicsWorld.OverlapCapsule(point0, point1, radius, layerMask);
		}

		#endregion

		#region collision settings

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			PhysicsWorld.IgnoreCollision(collider1, collider2, true);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			PhysicsWorld.IgnoreCollision(collider1, collider2, ignore);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			PhysicsWorld.IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			PhysicsWorld.IgnoreLayerCollision(layer1, layer2, ignore);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return PhysicsWorld.GetIgnoreLayerCollision(layer1, layer2);
		}

		#endregion
	}
}
