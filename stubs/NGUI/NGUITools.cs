// Stand-in for NGUI's NGUITools: activation with NGUI's compatibility rule, adding children, searching parents, finding the
// camera that draws a layer, and the root of a hierarchy.
using UnityEngine;

public static class NGUITools
{
	// Activates or deactivates the object. Activation runs Awake/OnEnable at once (the engine does); in compatibility mode
	// an object whose children are all inactive gets them activated too (the Unity 3.5 scheme NGUI still honours).
	public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }

	public static void SetActive(GameObject go, bool state, bool compatibilityMode)
	{
		if (go == null) return;
		if (state) Activate(go.transform, compatibilityMode);
		else go.SetActive(false);
	}

	static void Activate(Transform t, bool compatibilityMode)
	{
		t.gameObject.SetActive(true);
		if (!compatibilityMode) return;

		for (int i = 0; i < t.childCount; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf) return;
		}
		for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i), true);
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// A new empty child (or a copy of the prefab) under the parent, at its origin, on its layer.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null) Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// The first component of the type on the object or above it.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		return trans == null ? null : FindInParents<T>(trans.gameObject);
	}

	// The camera that draws the layer: a UI camera first, then the main camera, then any.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uic in UICamera.list)
		{
			Camera cam = uic.cachedCamera;
			if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		}
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & mask) != 0) return main;
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
		{
			if (cam != null && cam.enabled && (cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}
}
