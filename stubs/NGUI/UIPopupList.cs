// Stand-in for NGUI's UIPopupList: a drop-down list of strings. A click opens the list as a child object "Drop-down List"
// holding one clickable label per item (named after the item); clicking an item selects it and closes the list; the up/down
// arrows and Return pick with the keyboard, Escape or selecting something else closes it. A change of value runs onChange
// with UIPopupList.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public enum OpenOn
	{
		ClickOrTap,
		RightClick,
		DoubleClick,
		Manual,
	}

	public const string LIST_NAME = "Drop-down List";

	public static UIPopupList current;

	public List<string> items = new List<string>();
	public int fontSize = 16;
	public OpenOn openOn = OpenOn.ClickOrTap;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	GameObject mChild;
	int mHighlighted = -1;

	public bool isOpen { get { return mChild != null; } }

	public string value
	{
		get { return mSelectedItem; }
		set { Set(value, true); }
	}

	public void Set(string value, bool notify)
	{
		if (mSelectedItem == value) return;
		mSelectedItem = value;
		if (mSelectedItem != null && notify) TriggerCallbacks();
	}

	public void Clear() { items.Clear(); }

	protected void TriggerCallbacks()
	{
		if (current == this) return;
		UIPopupList old = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = old; }
	}

	void OnClick()
	{
		if (!enabled || openOn == OpenOn.DoubleClick || openOn == OpenOn.Manual) return;
		if (openOn == OpenOn.RightClick && UICamera.currentTouchID != -2) return;
		if (isOpen) Close();
		else Show();
	}

	void OnSelect(bool isSelected)
	{
		if (isSelected || !isOpen) return;
		GameObject selected = UICamera.selectedObject;
		if (selected != null && selected.transform.IsChildOf(mChild.transform)) return;
		Close();
	}

	void OnKey(KeyCode key)
	{
		if (!enabled || !isOpen) return;
		// The highlight is only an index that nothing draws here; NGUI moves a highlight sprite
		// over the label.
		if (key == KeyCode.UpArrow && mHighlighted > 0) --mHighlighted;
		else if (key == KeyCode.DownArrow && mHighlighted + 1 < items.Count) ++mHighlighted;
		else if ((key == KeyCode.Return || key == KeyCode.KeypadEnter) && mHighlighted >= 0)
		{
			string item = items[mHighlighted];
			Close();
			value = item;
		}
		else if (key == KeyCode.Escape) Close();
	}

	void OnDisable()
	{
		Close();
	}

	// Opens the list below the popup, one label per item, on top of the other widgets.
	public void Show()
	{
		if (isOpen || items.Count == 0 || !enabled || !gameObject.activeInHierarchy) return;

		UIWidget own = GetComponent<UIWidget>();
		int width = own != null ? own.width : 200;
		int height = own != null ? own.height : fontSize + 8;
		int depth = (own != null ? own.depth : 0) + 100;

		// Only labels are built, with no background or highlight sprite; NGUI draws both from the
		// popup's atlas.
		mChild = new GameObject(LIST_NAME);
		mChild.layer = gameObject.layer;
		mChild.transform.parent = transform;
		mChild.transform.localPosition = new Vector3(0f, -height, 0f);
		mChild.transform.localRotation = Quaternion.identity;
		mChild.transform.localScale = Vector3.one;

		mHighlighted = items.IndexOf(mSelectedItem);
		for (int i = 0; i < items.Count; ++i)
		{
			GameObject go = new GameObject(items[i]);
			go.layer = gameObject.layer;
			go.transform.parent = mChild.transform;
			go.transform.localPosition = new Vector3(0f, -i * height, 0f);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			UILabel label = go.AddComponent<UILabel>();
			label.fontSize = fontSize;
			label.width = width;
			label.height = height;
			label.depth = depth;
			label.text = items[i];

			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(width, height, 0f);

			UIEventListener listener = UIEventListener.Get(go);
			listener.parameter = items[i];
			listener.onClick = OnItemClick;
		}
	}

	public void Close()
	{
		if (mChild == null) return;
		GameObject child = mChild;
		mChild = null;
		mHighlighted = -1;
		child.SetActive(false);
		Destroy(child);
	}

	void OnItemClick(GameObject go)
	{
		string item = UIEventListener.Get(go).parameter as string;
		Close();
		value = item;
	}
}
