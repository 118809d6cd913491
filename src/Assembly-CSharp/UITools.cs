using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Class that contains some functions for UI.
	/// </summary>
	public static class UITools
	{
		public static void SetItemTexture(UITexture t, InventoryItem item)
		{
			SetItemTexture(t, (item == null) ? null : item.info);
		}
		
		public static void SetItemTexture(UITexture t, ItemInfo itemInfo)
		{
			if (t == null) return;
			
			if (itemInfo == null)
			{
				t.mainTexture = null;
			}
			else
			{
				t.mainTexture = itemInfo.atlas;
				t.uvRect = itemInfo.atlasCoords;
			}
		}

		/// <summary>
		/// Returns normalized mouse position from default Input.mousePosition. NGUIs pixel is adjusted to vertical screen size.
		/// </summary>
		/// <returns>Returns Vector3 mouse position in NGUIs pixel.</returns>
		public static Vector3 GetNGUIMousePosition()
		{
			Vector3 res = Input.mousePosition;

			// Both axes are divided by the same yScale. With yScale 2, mouse (800, 600) becomes
			// (400, 300).
			res.x /= UIManager.yScale;
			res.y /= UIManager.yScale;

			return res;
		}
		
		public static void SetAtMousePosition(UIWidget w)
		{
			if (w == null) return;
			
			Vector3 newPos = GetNGUIMousePosition();
			newPos.z = w.transform.localPosition.z;
			
			w.transform.localPosition = newPos;
		}
		
		public static Color ChangeColorOpacity(Color c, float opacity)
		{
			return new Color(c.r, c.g, c.b, Mathf.Clamp01(opacity));
		}
		
		public static void SetButtonState(UIButton button, bool enabled)
		{
			if (button == null) return;
			
			button.isEnabled = enabled;
			
			// The collider is toggled as well, so a disabled button receives no hits. It is only
			// written when its state differs.
			if (button.collider != null && button.collider.enabled != enabled)
				button.collider.enabled = enabled;
		}
		
		/// <summary>
		/// Returns index of selected item in UIPopupList. Note that indexes may be changed during runtime.
		/// </summary>
		/// <param name="p">Instance of UIPopupList. May be null.</param>
		/// <returns>Returns index of selected item in UIPopupList, or -1 if item was not found or if \a p is null.</returns>
		public static int GetPopupSelectedIndex(UIPopupList p)
		{
			if (p == null) return -1;
			
			// Items are compared by string value. With duplicates the first match wins, and a
			// value not in items gives -1.
			for (int i = 0; i < p.items.Count; ++i)
				if (p.items[i] == p.value)
					return i;
			
			return -1;
		}

		/// <summary>
		/// Returns first component of desired type on path from \a t upwards to root of hierarchy. If component is not found, null is returned.
		/// </summary>
		/// <param name="t">Starting point for searching.</param>
		/// <typeparam name="T">Type of desired component to find.</typeparam>
		public static T FindComponentUpwards<T>(Transform t) where T : Component
		{
			if (t == null) return null;
			
			// The search starts at t itself, so a component on t wins over any parent's.
			T res = t.GetComponent<T>();
			
			t = t.parent;
			
			while (t != null && res == null)
			{
				res = t.GetComponent<T>();
				t = t.parent;
			}
			
			return res;
		}
		
		public static void CenterOnScreen(UIWidget w)
		{
			if (w == null) return;

			float xOffset = w.pivotOffset.x - .5f, yOffset = .5f - w.pivotOffset.y;

			// pivotOffset shifts the position so the widget's centre lands mid-screen. With
			// nguiWidth 1000, width 200 and pivot x 0, x = 500 - 100 = 400.
			w.transform.localPosition = new Vector3(UIManager.nguiWidth / 2 + w.width * xOffset, UIManager.nguiHeight / 2 - w.height * yOffset, w.transform.localPosition.z);
		}
		
		public static void SetOnMouse(UIWidget w)
		{
			if (w == null) return;
			
			Vector3 newPos = GetNGUIMousePosition();
			
			// Near the bottom edge the widget is pushed upward. Near the right edge it is placed
			// to the left of the cursor instead.
			if (newPos.y < w.height)
				newPos.y += w.height * w.pivotOffset.y;
			else
				newPos.y += w.height * (1f - w.pivotOffset.y);
			
			if (newPos.x + w.width > UIManager.nguiWidth)
				newPos.x -= w.width * (1f - w.pivotOffset.x);
			else
				newPos.x += w.width * w.pivotOffset.x;
			
			w.transform.localPosition = newPos;
		}
		
		public static string AddZeroes(int id, int length)
		{
			// Pads on the left up to length: AddZeroes(7, 3) gives "007". Ids already that long
			// are left unchanged.
			string res = id.ToString();
			
			while (res.Length < length) res = "0" + res;
			
			return res;
		}
		
		/// <summary>
		/// Destroys all childs of \a t. This may be used when the widget is used and is then destroyed of its childs.
		/// </summary>
		/// <param name="t">Transform of widget whose childs need to be destroyed.</param>
		public static void DestroyAllChilds(Transform t)
		{
			if (t == null) return;
			
			while (t.childCount > 0)
			{
				Transform child = t.GetChild(0);
				// Destroy is deferred to the end of the frame. Without reparenting, childCount
				// would never drop and the loop would not end.
				child.parent = t.root; // null may be used. however, root is safer in case of editor mode.
				Object.Destroy(child.gameObject);
			}
		}
		
		public static GameObject AddChild(GameObject parent, GameObject prefab, bool useParentLayer)
		{
			GameObject go = Object.Instantiate(prefab) as GameObject;
			
			// With a null parent, the instance stays at the root with the prefab's own transform
			// and layer.
			if (go != null && parent != null)
			{
				Transform t = go.transform;
				t.parent = parent.transform;
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				t.localScale = Vector3.one;
				
				if (useParentLayer) go.layer = parent.layer;
			}
			
			return go;
		}
	}
}
