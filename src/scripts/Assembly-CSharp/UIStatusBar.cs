/*
 * Draws a bar filled to a fraction from 0 to 1, with an optional icon, caption and number. The
 * slider sprite is anchored across the background, and the fraction moves one of its anchors.
 * Awake finds the parts by child name. Values come in through SetValue or the properties, and
 * UpdateValue redraws the slider and the number from the stored fraction and maximum.
 */
using UnityEngine;

namespace alrato
{
	public class UIStatusBar : MonoBehaviour
	{
		[SerializeField] private	UISprite		m_pBackground;
		[SerializeField] private	UISprite		m_pSlider;
		[SerializeField] private	UISprite		m_pIcon;
		[SerializeField] private	UILabel			m_pLabel;
		[SerializeField] private	UILabel			m_pValueLabel;

		[SerializeField] private	bool			m_pVertical;
		[SerializeField] [Range(0f, 1f)]
		private float				m_pCurrentValue = 1f;

		private int					m_pMaxValue = 100;

		private void Awake()
		{
			// The background is always taken from this object, while the other parts replace the
			// inspector reference only when a child with that name exists.
			m_pBackground = GetComponent<UISprite>();
			Transform child = transform.FindChild("Slider");
			if(child != null)
			{
				m_pSlider = child.GetComponent<UISprite>();
				if(m_pSlider != null)
				{
					// Anchors the slider over the whole bar with zero offsets, so the relative
					// value of the right or top anchor alone sets the filled length.
					m_pSlider.SetAnchor(gameObject);
					m_pSlider.leftAnchor.Set(0f, 0f);
					m_pSlider.rightAnchor.Set(1f, 0f);
					m_pSlider.bottomAnchor.Set(0f, 0f);
					m_pSlider.topAnchor.Set(1f, 0f);
				}
				else 
					Debug.LogWarning("Status bar \"" + Tools.GetFullName(transform) + "\" lost it's slider!");
			}

			child = transform.FindChild("Icon");
			if(child != null)
				m_pIcon = child.GetComponent<UISprite>();

			child = transform.FindChild("Label");
			if(child != null)
				m_pLabel = child.GetComponent<UILabel>();

			child = transform.FindChild("Value");
			if(child != null)
				m_pValueLabel = child.GetComponent<UILabel>();
		}

		private void OnEnable()
		{
			UpdateValue();
		}

		public void SetValue(float val)
		{
			// An out-of-range fraction is rejected with a warning, and the bar keeps its old
			// value.
			if(0f <= val && val <= 1f)
			{
				m_pCurrentValue = val;
				UpdateValue();
			}
			else
				Debug.LogWarning("Using of restricted value for status bar current value: " + val + "\n" +
				                 "Value must be between 0 and 1");
		}

		public void SetValue(float curVal, int maxVal)
		{
			// An invalid pair is ignored without a warning. For example, 30 of 120 stores a
			// maximum of 120 and a fraction of 0.25.
			if(maxVal < 1 || curVal < 0f || curVal > maxVal)
				return;

			m_pMaxValue = maxVal;
			SetValue(curVal / maxVal);
		}

		public void UpdateValue()
		{
			if(m_pValueLabel != null)
				m_pValueLabel.text = Mathf.CeilToInt(m_pCurrentValue * m_pMaxValue).ToString();
			if(m_pSlider != null)
			{
				// At exactly zero the slider is hidden instead of shrunk, and any positive value
				// turns it back on.
				if(m_pCurrentValue == 0f)
					NGUITools.SetActive(m_pSlider.gameObject, false);
				else
				{
					if(!m_pSlider.gameObject.activeSelf)
						NGUITools.SetActive(m_pSlider.gameObject, true);
					// A vertical bar fills upward through the top anchor, and a horizontal bar
					// fills rightward through the right anchor.
					if(m_pVertical)
						m_pSlider.topAnchor.relative = m_pCurrentValue;
					else
						m_pSlider.rightAnchor.relative = m_pCurrentValue;
					m_pSlider.MarkAsChanged();
				}
			}
		}

		public UISprite background {get{return m_pBackground;}}
		public UISprite icon {get{return m_pIcon;} set{m_pIcon = value;}}
		public UILabel label {get{return m_pLabel;} set{m_pLabel = value;}}

		/// <summary>
		/// Лейбел с текущих значением параметра отображаемого статус-баром
		/// </summary>
		/// <value>The value label.</value>
		public UILabel valueLabel {get{return m_pValueLabel;} set{m_pValueLabel = value;}}

		public string labelText
		{
			get {return m_pLabel == null ? string.Empty : m_pLabel.text;}
			set {
				if(m_pLabel == null)
					return;
				// A null or empty caption hides the label object; the next non-empty text shows it
				// again.
				if(string.IsNullOrEmpty(value))
				{
					m_pLabel.text = string.Empty;
					NGUITools.SetActive(m_pLabel.gameObject, false);
					return;
				}
				if(!m_pLabel.gameObject.activeSelf)
					NGUITools.SetActive(m_pLabel.gameObject, true);
				m_pLabel.text = value;
			}
		}

		/// <summary>
		/// Значения в диапазоне 0 -> 1.
		/// 0 - статус бар пустой
		/// 1 - полностью заполненный статус бар
		/// </summary>
		/// <value>The current value.</value>
		public float	currentValue {get{return m_pCurrentValue;} set{SetValue(value);}}

		public int		maxValue
		{
			get {return m_pMaxValue;} 
			set
			{
				if(value > 0)
				{
					m_pMaxValue = value;
					UpdateValue();
				}
			}
		}

		public bool vertical
		{
			get {return m_pVertical;}
			set 
			{
				if(m_pVertical == value)
					return;

				m_pVertical = value;
				if(m_pSlider != null)
				{
					// The anchor that stops being used is reset to the full extent, so the bar is
					// not left clipped on the other axis.
					if(value)
						m_pSlider.rightAnchor.relative = 1f;
					else
						m_pSlider.topAnchor.relative = 1f;
					UpdateValue();
				}
			}
		}
	}
}
