// Stand-in for NGUI's UIRect: the base of widgets and panels, with its alpha, its parent rectangle and the four anchors
// that tie its edges to another object's rectangle (applied when set and every frame while anchored).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }

		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	// Alpha with the parents' alphas multiplied in, as drawn.
	public abstract float finalAlpha { get; }

	// The nearest rectangle above this one.
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
			}
			return null;
		}
	}

	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

	public bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	public void SetAnchor(Transform t)
	{
		leftAnchor.Set(t, 0f, 0f);
		rightAnchor.Set(t, 1f, 0f);
		bottomAnchor.Set(t, 0f, 0f);
		topAnchor.Set(t, 1f, 0f);
		UpdateAnchors();
	}

	public void SetAnchor(GameObject go) { SetAnchor(go == null ? null : go.transform); }

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go == null ? null : go.transform;
		leftAnchor.Set(t, 0f, left);
		rightAnchor.Set(t, 1f, right);
		bottomAnchor.Set(t, 0f, bottom);
		topAnchor.Set(t, 1f, top);
		UpdateAnchors();
	}

	// Moves and sizes the rectangle to its anchors.
	public void UpdateAnchors()
	{
		if (isAnchored) OnAnchor();
	}

	protected virtual void OnAnchor() { }

	// The target's sides (left, bottom, right, top) in this object's parent space.
	protected Vector4 GetTargetSides(Transform target)
	{
		Transform space = transform.parent;
		UIWidget w = target.GetComponent<UIWidget>();
		Vector3 a, b;
		if (w != null)
		{
			Vector3[] c = w.worldCorners;
			a = c[0];
			b = c[2];
		}
		else
		{
			a = b = target.position;
		}
		if (space != null)
		{
			a = space.InverseTransformPoint(a);
			b = space.InverseTransformPoint(b);
		}
		return new Vector4(a.x, a.y, b.x, b.y);
	}

	protected void Update()
	{
		UpdateAnchors();
	}
}
