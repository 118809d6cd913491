// Stand-in for NGUI's UISprite: a widget showing one sprite of an atlas by name, optionally filled (fillAmount).
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";
	[SerializeField] Type mType = Type.Simple;
	[SerializeField] float mFillAmount = 1f;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	public Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
