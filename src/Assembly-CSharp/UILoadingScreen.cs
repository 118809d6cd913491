/*
 * Loading screen that only one instance drives: ActivateLoading shows or hides its GameObject and
 * always emits ON_ACTIVATE with the requested state. Awake registers the first instance in
 * s_instance, fills the "Loading" label and hides itself. Any later instance just hides itself.
 * Enabling the object starts two coroutines by name, and disabling stops them. Both coroutines use
 * real time, so they keep running while game time is paused or scaled.
 */
using UnityEngine;
using System.Collections;

namespace alrato
{
	/// <summary>
	/// Represents loading screen, only single instance may be used.
	/// </summary>
	public class UILoadingScreen : Controller
	{
		public static UILoadingScreen instance
		{
			get
			{
				return s_instance;
			}
		}
		
		// Controller overrides
		public override int type
		{
			get
			{
				return 7;
			}
		}
		
		/// <summary>
		/// ON_ACTIVATE (bool v) is emitted when loading screen is activated or deactivated.
		/// </summary>
		public const int ON_ACTIVATE = 1;
		
		/// <summary>
		/// Activates loading screen.
		/// </summary>
		/// <param name="v">Deactivate loading screen if false, otherwise activate loading screen.</param>
		/// <returns></returns>
		public bool ActivateLoading(bool v)
		{
			// Only toggles when the state differs, but the signal below is still sent either way.
			if (gameObject.activeSelf != v)
				NGUITools.SetActive(gameObject, v);
			
			EmitSignal(ON_ACTIVATE, v);
			
			return true;
		}
		
		/// <summary>
		/// Update text labels that are placed on loading screen.
		/// </summary>
		public void UpdateLang()
		{
			if (m_pLblLoading != null) m_pLblLoading.text = Tr.T("Loading");
		}
		
		void Awake()
		{
			// A second instance hides itself and leaves s_instance pointing at the first one.
			if (s_instance != null)
			{
				NGUITools.SetActive(gameObject, false);
				return;
			}
			
			s_instance = this;
			
			if (m_pLblLoading == null) Debug.LogError("\"Loading\" Label is not assigned in inspector!\n" + Tools.GetFullName(transform));
			if (m_pLblDots == null) Debug.LogError("\"Dots\" Label is not assigned in inspector!\n" + Tools.GetFullName(transform));
			
			UpdateLang();
			
			NGUITools.SetActive(gameObject, false);
		}
		
		void OnEnable()
		{
			// Names are passed as strings so that OnDisable can stop the same coroutines by name.
			StartCoroutine("UpdateDots");
			StartCoroutine("UpdateAlpha");
		}
		
		void OnDisable()
		{
			StopCoroutine("UpdateDots");
			StopCoroutine("UpdateAlpha");
		}
		
		IEnumerator UpdateDots()
		{
			if (m_pLblDots == null) yield break;
			
			int dotsNum = 1;
			
			while (enabled)
			{
				string s = string.Empty;
				
				for (int i = 0; i < dotsNum; ++i)
					s += ".";

				m_pLblDots.text = s;

				yield return StartCoroutine(Tools.WaitForRealSeconds(m_pDotsUpdateTime));
				
				// Dot count cycles 1, 2, 3, 1, and each step lasts m_pDotsUpdateTime real seconds.
				if (dotsNum == 3) dotsNum = 1;
				else ++dotsNum;
			}
		}
		
		IEnumerator UpdateAlpha()
		{
			if (m_pLblLoading == null || m_pLblDots == null) yield break;
			
			float timePassed = 0f;
			
			while (enabled)
			{
				// t is the fraction of one blink cycle. Alpha falls from 1 to m_pBlinkTargetAlpha
				// in the first half and rises back in the second. With the defaults 4 and 0.3,
				// timePassed 1 gives t 0.25 and alpha 0.65.
				float t = timePassed / m_pBlinkTime, alpha;
				
				if (t <= 0.5f)
					alpha = Mathf.Lerp(1.0f, m_pBlinkTargetAlpha, t / 0.5f);
				else
					alpha = Mathf.Lerp(m_pBlinkTargetAlpha, 1.0f, (t - 0.5f) / 0.5f);
				
				m_pLblLoading.alpha = alpha;
				m_pLblDots.alpha = alpha;
				
				yield return null;
				
				timePassed += CoreManager.realDeltaTime;
				
				// Wraps time back into one cycle, so 4.1 becomes about 0.1.
				if (timePassed > m_pBlinkTime) timePassed %= m_pBlinkTime;
			}
		}
		
		private static UILoadingScreen s_instance;

		[SerializeField] private UILabel m_pLblLoading;
		[SerializeField] private UILabel m_pLblDots;

		[SerializeField] private float m_pDotsUpdateTime = 1f;
		[SerializeField] private float m_pBlinkTime = 4f, m_pBlinkTargetAlpha = 0.3f;
	}
}
