// No NGUI counterpart: the stand-in's text form of what NGUI would draw, for the host's screen command. One line per active
// UI object below each UIRoot, in hierarchy order: "<path> (<kind>) <value>", the kind being the object's most telling part:
//   popup "<value>", toggle on|off, slider/progress 0.00, input "<text>", button enabled|disabled,
//   label "<text>" (new lines as \n), sprite <sprite name>[ fill 0.00], texture <texture name>|none;
// a widget that is not fully opaque adds " alpha 0.00" (its final alpha, parents included), one drawn larger or smaller
// " scale 0.00" (its scale below the root).
// A last line "<path> (hovered)" names the object under the pointer, if any.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class NGUIScreen
{
	public static List<string> Lines()
	{
		List<string> lines = new List<string>();
		foreach (UIRoot root in UIRoot.list.ToArray())
		{
			if (root == null || !root.gameObject.activeInHierarchy) continue;
			if (root.transform.parent != null && NGUITools.FindInParents<UIRoot>(root.transform.parent.gameObject) != null) continue;
			Walk(root.transform, lines);
		}

		GameObject hovered = UICamera.hoveredObject;
		if (hovered != null) lines.Add(PathOf(hovered.transform) + " (hovered)");
		return lines;
	}

	public static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
		return path;
	}

	static void Walk(Transform t, List<string> lines)
	{
		if (!t.gameObject.activeInHierarchy) return;
		string line = Describe(t.gameObject);
		if (line != null) lines.Add(PathOf(t) + " " + line);
		for (int i = 0; i < t.childCount; ++i) Walk(t.GetChild(i), lines);
	}

	static string Number(float f) { return f.ToString("0.00", CultureInfo.InvariantCulture); }

	static string Quote(string s) { return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\""; }

	static string Describe(GameObject go)
	{
		UIPopupList popup = go.GetComponent<UIPopupList>();
		if (popup != null && popup.enabled) return "(popup) " + Quote(popup.value);

		UIToggle toggle = go.GetComponent<UIToggle>();
		if (toggle != null && toggle.enabled) return "(toggle) " + (toggle.value ? "on" : "off");

		UIProgressBar bar = go.GetComponent<UIProgressBar>();
		if (bar != null && bar.enabled) return (bar is UISlider ? "(slider) " : "(progress) ") + Number(bar.value);

		UIInput input = go.GetComponent<UIInput>();
		if (input != null && input.enabled) return "(input) " + Quote(input.value);

		UIButton button = go.GetComponent<UIButton>();
		if (button != null) return "(button) " + (button.isEnabled ? "enabled" : "disabled");

		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget == null || !widget.enabled) return null;

		string text = null;
		if (widget is UILabel) text = "(label) " + Quote(((UILabel)widget).text);
		else if (widget is UISprite)
		{
			UISprite sprite = (UISprite)widget;
			text = "(sprite) " + (string.IsNullOrEmpty(sprite.spriteName) ? "-" : sprite.spriteName);
			if (sprite.type == UISprite.Type.Filled) text += " fill " + Number(sprite.fillAmount);
		}
		else if (widget is UITexture)
		{
			Texture tex = ((UITexture)widget).mainTexture;
			text = "(texture) " + (tex != null ? tex.name : "none");
		}
		else return null;

		float alpha = widget.finalAlpha;
		if (alpha < 0.995f) text += " alpha " + Number(alpha);
		float scale = 1f;
		for (Transform t = go.transform; t != null && t.GetComponent<UIRoot>() == null; t = t.parent) scale *= t.localScale.x;
		if (Mathf.Abs(scale - 1f) > 0.005f) text += " scale " + Number(scale);
		return text;
	}
}
