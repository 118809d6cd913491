/*
 * Wraps an NGUI UISlider so it edits a float in [min, max] and writes the min, max and current
 * labels. Setting a property pushes the value into the slider through SetCurrent with updateSlider
 * true. User drags come back through onChange to UpdateSlider, which calls SetCurrent with
 * updateSlider false, so the slider is not written back. The min and max setters keep max above
 * min by moving the other bound 1 away, then clamp the current value.
 */
using UnityEngine;

namespace alrato
{
	public class UIFloatSlider : MonoBehaviour
	{
		#region Vars
		#region Editor
		
		[SerializeField]
		private UISlider		m_pSlider;
		[SerializeField]
		private UILabel 		m_pLblMin;
		[SerializeField]
		private UILabel 		m_pLblMax;
		[SerializeField]
		private UILabel 		m_pLblCurrent;
		
		#endregion
		//-------------------------------------------------------------------------------------------------
		#region Game
		
		float m_pMin;
		/// <summary>
		/// These defaults give a 0..1 range with the current value at 1.
		/// </summary>
		float m_pMax 		= 1f;
		float m_pCurrent 	= 1f;
		
		/// <summary>
		/// The number of decimal places FloatToString may show, 0 to 4.
		/// </summary>
		int m_pPrecision;
		
		string m_pUnits = string.Empty;
		
		#endregion
		//-------------------------------------------------------------------------------------------------
		#region Properties 
		
		public float min
		{
			get
			{
				return m_pMin;
			}
			set
			{
				m_pMin = value;
				if(m_pLblMin != null)
				{
					m_pLblMin.text = FloatToString(m_pMin);
				}
				// For example, with max 5, setting min to 7 makes the max setter set max to 8.
				// That setter's own check, min >= max, is then false, so the bounds settle.
				if(max <= m_pMin)
				{
					max = m_pMin + 1f;
				}
				// An out-of-range value is clamped through the currentValue setter. Otherwise
				// SetCurrent runs again, because the slider position of the same value changes
				// with the range.
				if(currentValue < min || max < currentValue)
				{
					if(currentValue < min)
					{
						currentValue = min;
					}
					else
					{
						currentValue = max;
					}
				}
				else
				{
					SetCurrent(m_pCurrent, true);
				}
			}
		}
		
		public float max
		{
			get
			{
				return m_pMax;
			}
			set
			{
				m_pMax = value;
				if(m_pLblMax != null)
				{
					m_pLblMax.text = FloatToString(m_pMax);
				}
				if(min >= m_pMax)
				{
					min = m_pMax - 1f;
				}
				if(currentValue < min || max < currentValue)
				{
					if(currentValue < min)
					{
						currentValue = min;
					}
					else
					{
						currentValue = max;
					}
				}
				else
				{
					SetCurrent(m_pCurrent, true);
				}
			}
		}
		
		public float currentValue
		{
			get
			{
				return m_pCurrent;
			}
			set
			{
				SetCurrent(value, true);
			}
		}
		
		/// <summary>
		/// Passes straight through to NGUI's numberOfSteps, and reads 0 when no slider is assigned.
		/// </summary>
		public int steps
		{
			get
			{
				return (m_pSlider == null)? 0 : m_pSlider.numberOfSteps;
			}
			set
			{
				if(m_pSlider != null)
				{
					m_pSlider.numberOfSteps = value;
				}
			}
		}
		
		public int precision
		{
			get
			{
				return m_pPrecision;
			}
			set
			{
				//only in range 0..4:
				if(value < 0 || 4 < value)
				{
					return;
				}
				m_pPrecision = value;
			}
		}
		
		public string units
		{
			get
			{
				return m_pUnits;
			}
			set
			{
				if(string.IsNullOrEmpty(value))
				{
					m_pUnits = string.Empty;
					return;
				}
				m_pUnits = (value.Length > 5)? value.Substring(0, 5) : value; //we can show only 5 first characters!
			}
		}
		
		#endregion
		#endregion

		#region Initializations
		
		void Awake()
		{
			if(m_pSlider == null)
			{
				Debug.LogError("UISlider is not assigned for UIFloatSlider in inspector. Script will not work!\n" + Tools.GetFullName(transform));
				return;	
			}
			// Without a slider no handler is registered, and SetCurrent returns early, so the
			// current value never changes.
			m_pSlider.onChange.Add(new EventDelegate(UpdateSlider));
		}
		
		#endregion
		
		#region Helpers
		
		private void UpdateSlider()
		{
			// For example, min 10, max 20 and a slider value of 0.35 give 13.5.
			SetCurrent(min + (max - min) * m_pSlider.value, false);
		}
		
		private void SetCurrent(float value, bool updateSlider)
		{
			if(m_pSlider == null)
			{
				return;
			}
			// Out-of-range values are ignored, not clamped. That is why the min and max setters
			// clamp before calling this.
			if(value < min || value > max)
			{
				return;
			}
			m_pCurrent = value;
			if(m_pLblCurrent != null)
			{
				m_pLblCurrent.text = FloatToString(currentValue);
			}
			if(updateSlider)
			{
				// For example, 13.5 in 10..20 gives 0.35. The bound setters keep max greater than
				// min, so the divisor is not zero.
				m_pSlider.value = (m_pCurrent - min) / (max - min);
			}
		}
		
		private string FloatToString(float f)
		{
			// "0" keeps the leading zero for fractions, so 0.25 shows as "0.25" rather than ".25".
			string pattern = (-1f < f && f < 1f)? "0" : "#";
			if(precision > 0)
			{
				// Decimals appear only when f lies more than 10^-precision from its nearest
				// integer. For example, with precision 2, 3.004 shows "3" and 3.25 shows "3.25".
				int floatRound = Mathf.RoundToInt(f);
				float pFloatPart;
				if(floatRound > f)
				{
					pFloatPart = floatRound - f;
				}
				else
				{
					pFloatPart = f - floatRound;
				}
				
				string pPrecisionPattern = string.Empty;
				float floatPrecision = 1f;
				// For example, precision 2 builds the pattern "00" and the threshold 0.01.
				for(int ii = 0; ii < m_pPrecision; ++ii)
				{
					floatPrecision /= 10f;
					pPrecisionPattern += "0";
				}
				
				if(pFloatPart > floatPrecision) //if the difference of integer value and float is more then precision - then we will show it
				{
					pattern += "." + pPrecisionPattern;
				}
			}
			// Units are appended with no separator.
			return f.ToString(pattern) + units;
		}
		
		#endregion
	}
}
