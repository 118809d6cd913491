// Stand-in for NGUI's UIRoot: the top of a user interface. It gives the height of the UI in its own units (activeHeight,
// 1200 for this game's "Constrained"/"FixedSize" roots) so that UI units map to screen pixels (pixelSizeAdjustment).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained
	}

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.Constrained;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.Flexible) return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
			return manualHeight;
		}
	}

	// UI units per screen pixel.
	public float pixelSizeAdjustment
	{
		get { return (float)activeHeight / Mathf.Max(1, Screen.height); }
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
