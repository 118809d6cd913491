using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The outline highlight of an object's renderers: a flash for the frame it is asked for (aim target) or a
	/// constant one (the player's silhouette behind walls). Keeps the renderers it outlines and the colour.
	/// </summary>
	[AddComponentMenu("CyroZo/Highlightable")]
	public class Highlightable : MonoBehaviour
	{
		#region Fields
		public Color m_defaultColor = new Color(0.0f, 1.0f, 0.0f, 0.4f);

		private List<Renderer> m_pRenderers = new List<Renderer>();
		private List<Material> m_pMaterials = new List<Material>();

		private bool m_pIsConstantly = false;
		private Color m_pConstantColor = Color.clear;

		private int m_pHighlightFrame = -1;
		private Color m_pHighlightColor = Color.clear;
		#endregion

		#region MonoBehaviour
		protected void Awake()
		{
			Reinit();
		}
		#endregion

		#region Methods
		// Collect the renderers again (children were added or removed)
		public void Reinit()
		{
			m_pRenderers.Clear();
			m_pRenderers.AddRange(GetComponentsInChildren<Renderer>(true));
			ReinitMaterials();
		}

		// Collect the materials again (a renderer's material or shader changed)
		public void ReinitMaterials()
		{
			m_pMaterials.Clear();
			for (int i = m_pRenderers.Count - 1; i >= 0; --i)
			{
				if (m_pRenderers[i] == null)
				{
					m_pRenderers.RemoveAt(i);
					continue;
				}

				m_pMaterials.AddRange(m_pRenderers[i].sharedMaterials);
			}
		}

		// Highlight for this frame with the default colour
		public void Highlight()
		{
			Highlight(m_defaultColor);
		}

		// Highlight for this frame
		public void Highlight(Color color)
		{
			m_pHighlightFrame = Time.frameCount;
			m_pHighlightColor = color;
		}

		public void ConstantHighlight(bool on, Color color)
		{
			m_pIsConstantly = on;
			m_pConstantColor = on ? color : Color.clear;
		}
		#endregion

		#region Properties
		public bool isConstantly
		{
			get { return m_pIsConstantly; }
		}

		// Highlighted this frame or constantly
		public bool isHighlighted
		{
			get { return m_pIsConstantly || m_pHighlightFrame == Time.frameCount; }
		}

		// The colour shown now (clear when not highlighted)
		public Color color
		{
			get
			{
				if (m_pHighlightFrame == Time.frameCount)
				{
					return m_pHighlightColor;
				}

				return m_pIsConstantly ? m_pConstantColor : Color.clear;
			}
		}

		public List<Renderer> renderers
		{
			get { return m_pRenderers; }
		}

		public List<Material> materials
		{
			get { return m_pMaterials; }
		}
		#endregion
	}
}
