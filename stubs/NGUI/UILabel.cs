// Stand-in for NGUI's UILabel: a text widget. It keeps its text; when it resizes with its text (ResizeHeight, ResizeFreely)
// its size follows a plain glyph box of fontSize high and half as wide, as lines are wrapped at its width.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] int mSpacingY = 0;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			ProcessText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Max(1, value); ProcessText(); }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; ProcessText(); }
	}

	// Number of lines the text takes at the label's width.
	public int lineCount
	{
		get
		{
			float glyph = mFontSize * 0.5f;
			int perLine = mOverflow == Overflow.ResizeFreely ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt(width / glyph));
			int lines = 0;
			foreach (string line in mText.Split('\n'))
				lines += Mathf.Max(1, (line.Length + perLine - 1) / perLine);
			return lines;
		}
	}

	public void ProcessText()
	{
		if (mOverflow == Overflow.ResizeFreely)
		{
			int longest = 0;
			foreach (string line in mText.Split('\n')) longest = Mathf.Max(longest, line.Length);
			mWidth = Mathf.Max(minWidth, Mathf.CeilToInt(longest * mFontSize * 0.5f));
		}
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight)
		{
			int lines = lineCount;
			mHeight = Mathf.Max(minHeight, lines * mFontSize + (lines - 1) * mSpacingY);
		}
	}

	public override void MarkAsChanged()
	{
		ProcessText();
		base.MarkAsChanged();
	}
}
