// Stand-in for NGUI's UICamera: delivers the player's pointer and keys to the user interface as NGUI's messages
// (OnHover, OnPress, OnClick, OnSelect, OnDragStart, OnDrag, OnDragEnd, OnDrop, OnScroll, OnKey), with currentTouchID
// (-1 left, -2 right, -3 middle mouse button), hoveredObject, selectedObject and lastWorldPosition set as NGUI does.
//
// UI space: a UIRoot's local units map to screen pixels around the screen centre, scaled by its pixelSizeAdjustment.
// A pointer hits the enabled collider whose widget (or box) contains it, the highest widget depth winning.
// Input comes two ways: every frame the first UICamera in the scene follows Input (mouse position → hover, mouse buttons →
// press/click/drag, wheel → scroll, arrow/Return/Escape/Tab keys → OnKey to the selected object); and the host addresses
// objects directly (Click, Press, MoveTowards, Release, Scroll), the pointer (and the mouse) going to the object's centre.
// An object without a collider passes the event to the nearest parent that has an enabled one, as a click on a button's
// label would.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera>();

	public static int currentTouchID = -100;
	public static KeyCode currentKey = KeyCode.None;
	public static UICamera current;
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static Vector3 lastWorldPosition = Vector3.zero;
	public static bool isDragging = false;

	public static float mouseDragThreshold = 4f;

	static readonly KeyCode[] s_keys = new KeyCode[]
	{
		KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow,
		KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Escape, KeyCode.Tab, KeyCode.Backspace, KeyCode.Delete,
	};

	static GameObject mHover;
	static GameObject mSelected;
	static GameObject mPressed;
	static GameObject mDragged;
	static GameObject mDragOver;
	static int mPressID = -100;
	static Vector2 mLastPressPosition;
	static Vector3 mPressWorld;
	static bool mDragStarted = false;
	static float mDragDistance = 0f;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	// The object under the pointer; while dragging, the one the drag is over.
	public static GameObject hoveredObject
	{
		get
		{
			if (isDragging) return mDragOver;
			if (mHover != null && mHover.activeInHierarchy) return mHover;
			mHover = null;
			return null;
		}
		set
		{
			if (mHover == value) return;
			GameObject old = mHover;
			mHover = value;
			int id = currentTouchID;
			currentTouchID = -1;
			Notify(old, "OnHover", false);
			Notify(value, "OnHover", true);
			currentTouchID = id;
		}
	}

	// The object that receives the keys; it gets OnSelect(true), the previous one OnSelect(false) (after the change).
	public static GameObject selectedObject
	{
		get
		{
			if (mSelected != null && mSelected.activeInHierarchy) return mSelected;
			return null;
		}
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			Notify(old, "OnSelect", false);
			Notify(value, "OnSelect", true);
		}
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	#region Host

	// The object an event at go lands on: go or its nearest parent with an enabled collider; null when there is none.
	public static GameObject EventTarget(GameObject go)
	{
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
		{
			Collider col = t.GetComponent<Collider>();
			if (col != null && col.enabled) return t.gameObject;
		}
		return null;
	}

	// Press and release on the object (button: -1 left, -2 right); false when nothing there takes clicks.
	public static bool Click(GameObject go, int touchID)
	{
		if (!Press(go, touchID)) return false;
		Release(go);
		return true;
	}

	public static bool Press(GameObject go, int touchID)
	{
		GameObject target = EventTarget(go);
		if (target == null || !target.activeInHierarchy) return false;
		PointAt(Center(target), RootOf(target));
		BeginPress(target, touchID);
		return true;
	}

	// Moves the held pointer a part t (0..1) of the way from where it was pressed to the object.
	public static void MoveTowards(GameObject to, float t)
	{
		if (mPressed == null || to == null) return;
		UIRoot root = RootOf(mPressed);
		Vector3 world = Vector3.Lerp(mPressWorld, Center(to), t);
		PointAt(world, root);
		GameObject over = t >= 1f ? (EventTarget(to) ?? to) : Raycast(lastTouchPosition);
		MovePress(over);
	}

	// Lets a held pointer go over the object.
	public static void Release(GameObject over)
	{
		if (mPressed == null) return;
		GameObject target = over == null ? null : (EventTarget(over) ?? over);
		EndPress(target);
	}

	public static void Scroll(GameObject go, float delta)
	{
		GameObject target = EventTarget(go);
		if (target == null) return;
		PointAt(Center(target), RootOf(target));
		Notify(target, "OnScroll", delta);
	}

	#endregion

	#region Pointer

	static void BeginPress(GameObject go, int touchID)
	{
		mPressed = go;
		mPressID = touchID;
		mDragged = null;
		mDragOver = go;
		mDragStarted = false;
		mDragDistance = 0f;
		mLastPressPosition = lastTouchPosition;
		mPressWorld = lastWorldPosition;

		currentTouchID = touchID;
		hoveredObject = go;
		Notify(go, "OnPress", true);
		selectedObject = go;
		currentTouchID = -100;
	}

	static void MovePress(GameObject over)
	{
		if (mPressed == null) return;
		currentTouchID = mPressID;
		Vector2 delta = lastTouchPosition - mLastPressPosition;
		mLastPressPosition = lastTouchPosition;
		mDragDistance += delta.magnitude;

		if (!mDragStarted && mDragDistance >= mouseDragThreshold)
		{
			mDragStarted = true;
			isDragging = true;
			mDragged = mPressed;
			mDragOver = over;
			Notify(mDragged, "OnDragStart", null);
		}
		if (mDragStarted)
		{
			mDragOver = over;
			Notify(mDragged, "OnDrag", delta);
		}
		currentTouchID = -100;
	}

	static void EndPress(GameObject over)
	{
		GameObject pressed = mPressed;
		currentTouchID = mPressID;
		if (mDragStarted)
		{
			mDragOver = over;
			Notify(mDragged, "OnDragEnd", null);
		}
		Notify(pressed, "OnPress", false);
		if (!mDragStarted)
		{
			if (over == pressed) Notify(pressed, "OnClick", null);
		}
		else
		{
			Notify(over, "OnDrop", mDragged);
		}

		isDragging = false;
		mPressed = null;
		mDragged = null;
		mDragOver = null;
		mDragStarted = false;
		hoveredObject = over;
		currentTouchID = -100;
	}

	#endregion

	#region Frame

	void Update()
	{
		if (list.Count == 0 || list[0] != this) return;
		current = this;
		currentCamera = cachedCamera;

		Vector2 mouse = Input.mousePosition;
		GameObject over = Raycast(mouse);

		for (int button = 0; button < 3; ++button)
		{
			if (Input.GetMouseButtonDown(button) && mPressed == null && over != null)
			{
				PointAt(mouse);
				BeginPress(over, -1 - button);
			}
		}

		if (mPressed != null && mouse != lastTouchPosition)
		{
			PointAt(mouse);
			MovePress(over);
		}

		for (int button = 0; button < 3; ++button)
		{
			if (Input.GetMouseButtonUp(button) && mPressed != null && mPressID == -1 - button)
			{
				PointAt(mouse);
				EndPress(over);
			}
		}

		if (mPressed == null && !isDragging && over != mHover)
		{
			PointAt(mouse);
			hoveredObject = over;
		}

		GameObject selected = selectedObject;
		if (selected != null)
		{
			foreach (KeyCode key in s_keys)
			{
				if (!Input.GetKeyDown(key)) continue;
				currentKey = key;
				Notify(selected, "OnKey", key);
				currentKey = KeyCode.None;
			}
		}

		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0f) Notify(hoveredObject, "OnScroll", wheel);

		current = null;
	}

	#endregion

	#region UI space

	static UIRoot RootOf(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		if (root == null && UIRoot.list.Count > 0) root = UIRoot.list[0];
		return root;
	}

	// Centre of the object's widget (or box collider, or position) in world space.
	public static Vector3 Center(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector3[] c = w.worldCorners;
			return Vector3.Lerp(c[0], c[2], 0.5f);
		}
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box != null) return go.transform.TransformPoint(box.center);
		return go.transform.position;
	}

	public static Vector2 WorldToScreen(Vector3 world, UIRoot root)
	{
		Vector3 local = root != null ? root.transform.InverseTransformPoint(world) : world;
		float scale = root != null ? root.pixelSizeAdjustment : 1f;
		return new Vector2(local.x / scale + Screen.width * 0.5f, local.y / scale + Screen.height * 0.5f);
	}

	public static Vector3 ScreenToWorld(Vector2 screen, UIRoot root)
	{
		float scale = root != null ? root.pixelSizeAdjustment : 1f;
		Vector3 local = new Vector3((screen.x - Screen.width * 0.5f) * scale, (screen.y - Screen.height * 0.5f) * scale, 0f);
		return root != null ? root.transform.TransformPoint(local) : local;
	}

	static void PointAt(Vector3 world, UIRoot root)
	{
		lastWorldPosition = world;
		lastTouchPosition = WorldToScreen(world, root);
		Input.SetMousePosition(new Vector3(lastTouchPosition.x, lastTouchPosition.y, 0f));
	}

	static void PointAt(Vector2 screen)
	{
		lastTouchPosition = screen;
		GameObject go = mPressed != null ? mPressed : mHover;
		lastWorldPosition = ScreenToWorld(screen, go != null ? RootOf(go) : (UIRoot.list.Count > 0 ? UIRoot.list[0] : null));
	}

	// The object whose enabled collider is under the screen point, the highest widget depth winning.
	public static GameObject Raycast(Vector2 screen)
	{
		GameObject best = null;
		int bestDepth = int.MinValue;
		foreach (UIRoot root in UIRoot.list.ToArray())
		{
			if (root == null || !root.isActiveAndEnabled) continue;
			Vector3 world = ScreenToWorld(screen, root);
			foreach (Collider col in root.GetComponentsInChildren<Collider>())
			{
				if (!col.enabled || !Contains(col, world)) continue;
				int depth = RaycastDepth(col.gameObject);
				if (depth >= bestDepth)
				{
					best = col.gameObject;
					bestDepth = depth;
				}
			}
		}
		return best;
	}

	static bool Contains(Collider col, Vector3 world)
	{
		Vector3 local = col.transform.InverseTransformPoint(world);
		UIWidget w = col.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector3[] c = w.localCorners;
			return local.x >= c[0].x && local.x <= c[2].x && local.y >= c[0].y && local.y <= c[2].y;
		}
		BoxCollider box = col as BoxCollider;
		if (box == null) return false;
		Vector3 d = local - box.center;
		return Mathf.Abs(d.x) <= box.size.x * 0.5f && Mathf.Abs(d.y) <= box.size.y * 0.5f;
	}

	static int RaycastDepth(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null) return WidgetDepth(w);
		int depth = int.MaxValue;
		foreach (UIWidget child in go.GetComponentsInChildren<UIWidget>())
		{
			if (child.enabled) depth = Mathf.Min(depth, WidgetDepth(child));
		}
		return depth == int.MaxValue ? 0 : depth;
	}

	static int WidgetDepth(UIWidget w)
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(w.gameObject);
		return (panel != null ? panel.depth * 1000 : 0) + w.depth;
	}

	#endregion
}
