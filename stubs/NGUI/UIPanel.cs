// Stand-in for NGUI's UIPanel: groups the widgets below it with a common alpha and depth, and optionally clips them to a
// region (scroll views). Its width/height are the clip region's size, or the screen's in UI units when it does not clip.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip
	}

	public static List<UIPanel> list = new List<UIPanel>();

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public override float finalAlpha
	{
		get
		{
			UIRect p = parent;
			return p != null ? p.finalAlpha * mAlpha : mAlpha;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	// Clip region: centre x, y and size z, w.
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public float width { get { return GetViewSize().x; } }

	public float height { get { return GetViewSize().y; } }

	public Vector2 GetViewSize()
	{
		if (mClipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		UIRoot r = root;
		float h = r != null ? r.activeHeight : Screen.height;
		return new Vector2(h * Screen.width / Mathf.Max(1, Screen.height), h);
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
