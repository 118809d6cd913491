// Stand-in for NGUI's UIProgressBar: a value 0..1 (optionally in steps) shown by a foreground widget; a change of the value
// runs onChange with UIProgressBar.current set to the bar, as NGUI does (and once at Start).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	public static UIProgressBar current;

	public Transform thumb;

	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

	public int numberOfSteps = 0;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get
		{
			float val = Mathf.Clamp01(mValue);
			if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return val;
		}
		set { Set(value, true); }
	}

	public void Set(float val, bool notify)
	{
		val = Mathf.Clamp01(val);
		if (mValue == val) return;

		float before = this.value;
		mValue = val;
		if (before == this.value) return;

		ForceUpdate();
		if (notify && current == null && NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	protected void Start()
	{
		OnStart();
		if (current == null && onChange != null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
		ForceUpdate();
	}

	protected virtual void OnStart() { }

	// Shows the value: fills a filled foreground sprite and moves the thumb along the background.
	public virtual void ForceUpdate()
	{
		UISprite sprite = mFG as UISprite;
		if (sprite != null && sprite.type == UISprite.Type.Filled) sprite.fillAmount = value;

		UIWidget bg = mBG != null ? mBG : GetComponent<UIWidget>();
		if (thumb != null && bg != null)
		{
			Vector3[] c = bg.worldCorners;
			bool horizontal = mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft;
			bool inverted = mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom;
			float v = inverted ? 1f - value : value;
			Vector3 from = horizontal ? Vector3.Lerp(c[0], c[1], 0.5f) : Vector3.Lerp(c[0], c[3], 0.5f);
			Vector3 to = horizontal ? Vector3.Lerp(c[2], c[3], 0.5f) : Vector3.Lerp(c[1], c[2], 0.5f);
			thumb.position = Vector3.Lerp(from, to, v);
		}
	}

	// The value at a point of the UI (world space), from where it lies along the background.
	protected float WorldToValue(Vector3 world)
	{
		UIWidget bg = mBG != null ? mBG : GetComponent<UIWidget>();
		if (bg == null) return value;

		Vector3 local = bg.transform.InverseTransformPoint(world);
		Vector3[] c = bg.localCorners;
		bool horizontal = mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft;
		float v = horizontal ? (local.x - c[0].x) / Mathf.Max(1f, c[2].x - c[0].x) : (local.y - c[0].y) / Mathf.Max(1f, c[2].y - c[0].y);
		if (mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom) v = 1f - v;
		return Mathf.Clamp01(v);
	}
}
