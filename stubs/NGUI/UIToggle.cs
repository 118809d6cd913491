// Stand-in for NGUI's UIToggle: a check box or, with a group number, one option of a radio group. A left click flips it;
// a change runs onChange with UIToggle.current set (and once at Start, as NGUI does).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted = false;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Start()
	{
		if (mStarted) return;
		if (activeSprite != null) activeSprite.alpha = startsActive ? 1f : 0f;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled && UICamera.currentTouchID != -2) value = !value;
	}

	public void Set(bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mIsActive == state) return;

		if (group != 0 && state)
		{
			foreach (UIToggle other in list.ToArray())
			{
				if (other != this && other != null && other.group == group) other.Set(false);
			}
		}

		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;

		if (current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}
