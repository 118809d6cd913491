// Stand-in for NGUI's UIInput: an editable text field. It keeps its value, shows it on its label and runs onChange with
// UIInput.current set when the value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public int characterLimit = 0;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = mValue;
			if (current == null)
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}
}
