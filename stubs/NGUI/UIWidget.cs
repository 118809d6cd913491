// Stand-in for NGUI's UIWidget: a rectangle of the user interface with its size, pivot, depth and colour. Nothing is drawn;
// the host's screen command reads what a widget would show.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public override float finalAlpha
	{
		get
		{
			UIRect p = parent;
			return p != null ? p.finalAlpha * mColor.a : mColor.a;
		}
	}

	public bool isVisible
	{
		// Only enabled, active and alpha above 0.001 are checked in this stub; NGUI's isVisible
		// also needs the widget to be shown by its panel, which clipping can stop.
		get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		// This setter only stores the pivot, so the rectangle shifts around the unchanged local
		// position; NGUI moves the transform when the pivot changes so that the widget stays where
		// it was.
		set { mPivot = value; }
	}

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, minWidth); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, minHeight); }
	}

	// Corners in local space: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * width;
			float y0 = -po.y * height;
			float x1 = x0 + width;
			float y1 = y0 + height;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Transform t = transform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	// Places the widget's bottom-left corner at (x, y) of the parent's space with the given size.
	public void SetRect(float x, float y, float width, float height)
	{
		Vector2 po = pivotOffset;
		float fx = Mathf.Lerp(x, x + width, po.x);
		float fy = Mathf.Lerp(y, y + height, po.y);
		int finalWidth = Mathf.FloorToInt(width + 0.5f);
		int finalHeight = Mathf.FloorToInt(height + 0.5f);
		if (po.x == 0.5f) finalWidth = (finalWidth >> 1) << 1;
		if (po.y == 0.5f) finalHeight = (finalHeight >> 1) << 1;

		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Floor(fx + 0.5f);
		pos.y = Mathf.Floor(fy + 0.5f);
		transform.localPosition = pos;
		this.width = finalWidth;
		this.height = finalHeight;
	}

	public virtual void MarkAsChanged()
	{
		UpdateAnchors();
	}

	protected override void OnAnchor()
	{
		Vector3 pos = transform.localPosition;
		Vector2 po = pivotOffset;
		float left = pos.x - po.x * width;
		float bottom = pos.y - po.y * height;
		float right = left + width;
		float top = bottom + height;

		if (leftAnchor.target != null)
		{
			Vector4 s = GetTargetSides(leftAnchor.target);
			left = Mathf.Lerp(s.x, s.z, leftAnchor.relative) + leftAnchor.absolute;
		}
		if (rightAnchor.target != null)
		{
			Vector4 s = GetTargetSides(rightAnchor.target);
			right = Mathf.Lerp(s.x, s.z, rightAnchor.relative) + rightAnchor.absolute;
		}
		if (bottomAnchor.target != null)
		{
			Vector4 s = GetTargetSides(bottomAnchor.target);
			bottom = Mathf.Lerp(s.y, s.w, bottomAnchor.relative) + bottomAnchor.absolute;
		}
		if (topAnchor.target != null)
		{
			Vector4 s = GetTargetSides(topAnchor.target);
			top = Mathf.Lerp(s.y, s.w, topAnchor.relative) + topAnchor.absolute;
		}

		mWidth = Mathf.Max(Mathf.RoundToInt(right - left), minWidth);
		mHeight = Mathf.Max(Mathf.RoundToInt(top - bottom), minHeight);
		pos.x = Mathf.Lerp(left, right, po.x);
		pos.y = Mathf.Lerp(bottom, top, po.y);
		transform.localPosition = pos;
	}
}
