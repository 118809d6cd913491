/*
 * Caches Unity Resources lookups by path. The first Get of a path loads it, and later calls return
 * the stored object until Clear. Subclasses override Load to fetch another asset type, as
 * PrefabCache does for prefabs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato
{
	/// <summary>
	/// Loads resources by path once and keeps them.
	/// </summary>
	public class ResourceCache<T> where T : class
	{
		private Dictionary<string, T> m_pItems = new Dictionary<string, T>();

		public T Get(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			T item;
			// A failed load logs a warning and is not stored, so the next Get of that path tries
			// the resource again.
			if (!m_pItems.TryGetValue(path, out item))
			{
				item = Load(path);
				if (item == null)
				{
					Log.Warning("Resource not found: " + path);
					return null;
				}
				m_pItems[path] = item;
			}
			return item;
		}

		public void Clear()
		{
			m_pItems.Clear();
		}

		protected virtual T Load(string path)
		{
			return Resources.Load(path, typeof(T)) as T;
		}
	}

	public class PrefabCache : ResourceCache<Transform>
	{
		protected override Transform Load(string path)
		{
			// Loads the prefab's GameObject and keeps its Transform instead.
			GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
			return prefab == null ? null : prefab.transform;
		}
	}

	/// <summary>
	/// Prefabs of the objects by their info (the info's "prefab" path).
	/// </summary>
	public class ObjectInfoPrefabCache : PrefabCache
	{
		public Transform Get(ObjectInfo info)
		{
			// A null info gives null without a lookup; otherwise the info's prefab path is the
			// cache key.
			return info == null ? null : Get(info.prefab);
		}
	}

	public class AudioCache : ResourceCache<AudioClip> { }

	public class MaterialCache : ResourceCache<Material> { }

	public class PhysicMaterialCache : ResourceCache<PhysicMaterial> { }

	public class TextureCache : ResourceCache<Texture> { }
}
