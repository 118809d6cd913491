/*
 * The integer counterpart of the float slider. The slider's numberOfSteps is set to max - min + 1,
 * so each notch is one integer. Property setters push values into the slider, and drags come back
 * through onChange and UpdateSlider without being written back. Labels show the number followed by
 * the units string.
 */
using UnityEngine;

namespace alrato
{
	public class UIIntSlider : MonoBehaviour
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
		
		int m_pMin;
		int m_pMax 		= 1;
		int m_pCurrent 	= 1;
		
		string m_pUnits = string.Empty;
		
		#endregion
		//-------------------------------------------------------------------------------------------------
		#region Properties 
		
		public int min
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
					// The label uses the units set at this moment. Changing units later does not
					// refresh the labels.
					m_pLblMin.text = m_pMin.ToString() + units;
				}
				// If the range would be empty, max is moved to min + 1 through its setter, which
				// also clamps current.
				if(max <= m_pMin)
				{
					max = m_pMin + 1;
				}
				if(m_pSlider != null)
				{
					// For example, a range of 0..10 gives 11 notches, one per integer.
					m_pSlider.numberOfSteps = steps;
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
		
		public int max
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
					m_pLblMax.text = m_pMax.ToString() + units;
				}
				if(min >= m_pMax)
				{
					min = m_pMax - 1;
				}
				if(m_pSlider != null)
				{
					m_pSlider.numberOfSteps = steps;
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
		
		public int currentValue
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
		
		public int steps
		{
			get
			{
				return max - min + 1;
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
				Debug.LogError("UISlider is not assigned for UIIntSlider in inspector. Script will not work!\n" + Tools.GetFullName(transform));
				return;	
			}
			// Without a slider, SetCurrent returns early, so the current value never changes.
			m_pSlider.onChange.Add(new EventDelegate(UpdateSlider));
		}
		
		#endregion
		
		#region Helpers
		
		private void UpdateSlider()
		{
			// For example, min 0, max 10 and a slider value of 0.34 give floor(3.4 + 0.5) = 3.
			SetCurrent(min + Mathf.FloorToInt(((max - min) * m_pSlider.value) + 0.5f), false); //(max - min) * m_pSlider.value = how many Int we have to add to min: to get exactly current index! (+0.5 - to round to the nearest Int)
		}
		
		private void SetCurrent(int value, bool updateSlider)
		{
			if(m_pSlider == null)
			{
				return;
			}
			// Out-of-range values are dropped silently. The bound setters clamp before calling
			// this.
			if(value < min || value > max)
			{
				return;
			}
			m_pCurrent = value;
			if(m_pLblCurrent != null)
			{
				m_pLblCurrent.text = currentValue.ToString() + units;
			}
			if(updateSlider)
			{
				// The float cast keeps the fraction: 3 in 0..10 gives 0.3, where integer division
				// would give 0.
				m_pSlider.value = (float)(m_pCurrent - min) / (max - min);
			}
		}
		
		#endregion
	}
}
