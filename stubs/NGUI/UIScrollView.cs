// Stand-in for NGUI's UIScrollView: moves the content of a clipped panel. Scrolling moves the panel's transform and shifts
// its clip offset the other way (as NGUI does), within the content's bounds; ResetPosition goes back to the start.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical
	}

	public Movement movement = Movement.Vertical;
	public float scrollWheelFactor = 0.25f;

	UIPanel mPanel;
	bool mStarted;
	Vector3 mStartPosition;
	Vector2 mStartClipOffset;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	void Awake()
	{
		Remember();
	}

	void Remember()
	{
		if (mStarted) return;
		mStarted = true;
		mStartPosition = transform.localPosition;
		mStartClipOffset = panel != null ? panel.clipOffset : Vector2.zero;
	}

	public void ResetPosition()
	{
		Remember();
		transform.localPosition = mStartPosition;
		if (panel != null) panel.clipOffset = mStartClipOffset;
	}

	// Moves the content by the wheel amount (one notch is 0.1), as far as there is content to show.
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || scrollWheelFactor == 0f) return;
		Remember();
		float amount = delta * scrollWheelFactor * 1000f;
		Vector3 move = movement == Movement.Horizontal ? new Vector3(amount, 0f, 0f) : new Vector3(0f, -amount, 0f);
		MoveRelative(move);
		RestrictWithinBounds();
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			panel.clipOffset = co;
		}
	}

	// Keeps the content inside the view: it cannot move past its first or last line.
	public void RestrictWithinBounds()
	{
		if (panel == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		Vector2 view = panel.GetViewSize();
		Vector4 clip = panel.baseClipRegion;
		Vector2 co = panel.clipOffset;

		if (movement != Movement.Horizontal)
		{
			float viewTop = clip.y + co.y + view.y * 0.5f;
			float viewBottom = viewTop - view.y;
			float shift = 0f;
			if (b.size.y <= view.y || viewTop > b.max.y) shift = viewTop - b.max.y;
			else if (viewBottom < b.min.y) shift = viewBottom - b.min.y;
			if (shift != 0f) MoveRelative(new Vector3(0f, shift, 0f));
		}
	}

	public void UpdatePosition() { RestrictWithinBounds(); }

	public void UpdateScrollbars(bool recalculateBounds) { }

	void OnScroll(float delta) { Scroll(delta); }
}
