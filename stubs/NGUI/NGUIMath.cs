// Stand-in for NGUI's NGUIMath: the pivot offsets and the widget bounds the layout code uses.
using UnityEngine;

public static class NGUIMath
{
	// (0,0) for the bottom-left pivot, (1,1) for the top-right one.
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		else v.x = 0f;

		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		else v.y = 0f;
		return v;
	}

	// Bounds of every active widget below (and on) content, in relativeTo's space.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				if (!any)
				{
					min = max = p;
					any = true;
				}
				else
				{
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
			}
		}
		if (!any) return new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		Bounds b = new Bounds((min + max) * 0.5f, max - min);
		return b;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans); }
}
