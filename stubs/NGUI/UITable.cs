// Stand-in for NGUI's UITable: lays its (active) children out in columns, each child taking the size of its widgets'
// bounds plus padding, top-down (or bottom-up), optionally sorted by name. Reposition runs at Start and when asked.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Direction
	{
		Down,
		Up,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public bool repositionNow = false;
	public OnReposition onReposition;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> children = GetChildList();
		// A columns value of 0 or less gives one column here, so each child gets a row of its own;
		// in NGUI, 0 means no limit, which puts every child on one row.
		int cols = columns > 0 ? columns : 1;
		int rows = (children.Count + cols - 1) / cols;

		Bounds[] bounds = new Bounds[children.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
		}

		float yOffset = 0f;
		for (int row = 0; row < rows; ++row)
		{
			float xOffset = 0f;
			for (int col = 0; col < cols; ++col)
			{
				int i = row * cols + col;
				if (i >= children.Count) break;
				Bounds b = bounds[i];
				Transform t = children[i];
				Vector3 pos = t.localPosition;
				pos.x = xOffset - b.min.x + padding.x;
				if (direction == Direction.Down) pos.y = -yOffset - b.max.y - padding.y;
				else pos.y = yOffset - b.min.y + padding.y;
				t.localPosition = pos;
				xOffset += colWidth[col] + padding.x * 2f;
			}
			yOffset += rowHeight[row] + padding.y * 2f;
		}

		if (onReposition != null) onReposition();
	}
}
