// Stand-in for NGUI's UIButton (with UIButtonColor): runs onClick on a click while enabled (UIButton.current set), and tints
// its target widget with the colour of its state (normal, hover, pressed, disabled). Disabling it disables its collider.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public static UIButton current;

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	public List<EventDelegate> onClick = new List<EventDelegate>();

	Color mDefaultColor = Color.white;
	bool mInitDone = false;
	State mState = State.Normal;

	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			Init();
			mDefaultColor = value;
			UpdateColor();
		}
	}

	public State state
	{
		get { return mState; }
		set { SetState(value, true); }
	}

	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled, true);
		}
	}

	/// <summary>
	/// The instant flag is ignored: the widget takes the colour of the new state at once. NGUI's
	/// UIButtonColor tweens the colour over its duration unless instant is set.
	/// </summary>
	public void SetState(State state, bool instant)
	{
		Init();
		mState = state;
		UpdateColor();
	}

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		UIWidget w = targetWidget;
		if (w != null) mDefaultColor = w.color;
	}

	UIWidget targetWidget
	{
		get { return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UIWidget>(); }
	}

	void UpdateColor()
	{
		UIWidget w = targetWidget;
		if (w == null) return;
		switch (mState)
		{
		case State.Hover: w.color = hover; break;
		case State.Pressed: w.color = pressed; break;
		case State.Disabled: w.color = disabledColor; break;
		default: w.color = mDefaultColor; break;
		}
	}

	void Start()
	{
		Init();
		if (!isEnabled) SetState(State.Disabled, true);
	}

	void OnHover(bool isOver)
	{
		if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false);
	}

	void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : (UICamera.hoveredObject == gameObject ? State.Hover : State.Normal), false);
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try { EventDelegate.Execute(onClick); }
			finally { current = null; }
		}
	}
}
