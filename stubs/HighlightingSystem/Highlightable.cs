// Stand-in for the HighlightingSystem asset's Highlightable (the per-object highlighter) and HighlightingEffect (the camera
// effect): they keep the highlight state and settings the game sets; nothing is drawn.
using UnityEngine;

public class Highlightable : MonoBehaviour
{
	[System.NonSerialized] private int m_onceFrame = -1;
	[System.NonSerialized] private Color m_onceColor = Color.white;
	[System.NonSerialized] private bool m_constantly;
	[System.NonSerialized] private Color m_constantColor = Color.white;
	[System.NonSerialized] private int m_materialsVersion;

	public Color highlightColor = Color.white;
	public bool seeThrough = true;

	public bool isConstantly { get { return m_constantly; } }

	public Color color { get { return m_constantly ? m_constantColor : m_onceColor; } }

	public void Highlight() { Highlight(highlightColor); }

	public void Highlight(Color c)
	{
		m_onceFrame = Time.frameCount;
		m_onceColor = c;
	}

	public void ConstantHighlight(bool on, Color c)
	{
		m_constantly = on;
		m_constantColor = c;
	}

	public void Reinit() { m_materialsVersion++; }

	public void ReinitMaterials() { m_materialsVersion++; }
}

[RequireComponent(typeof(Camera))]
public class HighlightingEffect : MonoBehaviour
{
	public int _downsampleFactor = 4;
	public int iterations = 2;
	public float blurMinSpread = 0.65f;
	public float blurSpread = 0.25f;
	public float _blurIntensity = 0.3f;
}
