// Stand-in for NGUI's UISlider: a progress bar the player moves. A press or drag on it sets the value from where the pointer
// is along its background; the arrow keys step it (1/(steps-1), or 0.125) while it is the selected object.
using UnityEngine;

public class UISlider : UIProgressBar
{
	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		value = WorldToValue(UICamera.lastWorldPosition);
	}

	void OnDrag(Vector2 delta)
	{
		if (!enabled) return;
		value = WorldToValue(UICamera.lastWorldPosition);
	}

	void OnKey(KeyCode key)
	{
		if (!enabled) return;
		float step = numberOfSteps > 1 ? 1f / (numberOfSteps - 1) : 0.125f;
		switch (mFill)
		{
		case FillDirection.LeftToRight:
			if (key == KeyCode.LeftArrow) value = mValue - step;
			else if (key == KeyCode.RightArrow) value = mValue + step;
			break;
		case FillDirection.RightToLeft:
			if (key == KeyCode.LeftArrow) value = mValue + step;
			else if (key == KeyCode.RightArrow) value = mValue - step;
			break;
		case FillDirection.BottomToTop:
			if (key == KeyCode.DownArrow) value = mValue - step;
			else if (key == KeyCode.UpArrow) value = mValue + step;
			break;
		case FillDirection.TopToBottom:
			if (key == KeyCode.DownArrow) value = mValue + step;
			else if (key == KeyCode.UpArrow) value = mValue - step;
			break;
		}
	}
}
