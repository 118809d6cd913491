using System.Collections;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Full-screen fade to black: a widget whose alpha goes to 1 (fade on) or to 0 (fade off, then hidden), over a time in
	/// real seconds or at once. It links itself to the UIManager, which keeps it and hides it until used.
	/// </summary>
	[AddComponentMenu("CyroZo/UI/Fade Effect")]
	public class FadeEffect : CoreObject
	{
		[SerializeField] private UIWidget m_pWidget;

		private bool m_pTargetState = false;
		private float m_pFadeTime = 0.0f;

		// Public methods
		public bool ActivateFade(bool targetState, float time)
		{
			if (m_pWidget == null)
				return false;

			// A new request replaces a running fade. The next fade starts from whatever alpha the
			// last one reached.
			StopCoroutine("Fade");

			// If the object is hidden, a fade off has nothing to do. A fade on starts from fully
			// transparent.
			if (!gameObject.activeSelf)
			{
				if (!targetState)
					return true;

				m_pWidget.alpha = 0.0f;
				NGUITools.SetActive(gameObject, true);
			}

			m_pTargetState = targetState;
			m_pFadeTime = time;
			StartCoroutine("Fade");

			return true;
		}

		public bool ActivateFadeImmediately(bool targetState)
		{
			if (m_pWidget == null)
				return false;

			StopCoroutine("Fade");

			m_pTargetState = targetState;
			m_pWidget.alpha = targetState ? 1.0f : 0.0f;
			NGUITools.SetActive(gameObject, targetState);

			return true;
		}

		// Private methods
		protected override void Awake()
		{
			base.Awake();

			if (m_pWidget == null)
				m_pWidget = GetComponent<UIWidget>();

			if (m_pWidget == null)
				Log.Error("Fade widget is not set in inspector!\n" + Tools.GetFullName(transform));

			Tools.CreateLink(this, UIManager.instance);
		}

		private IEnumerator Fade()
		{
			// Starting from the current alpha means an interrupted fade carries on without a jump.
			// Example: alpha 0.4, fading off over 2 s, gives 0.2 after 1 s.
			float from = m_pWidget.alpha;
			float to = m_pTargetState ? 1.0f : 0.0f;
			float passed = 0.0f;

			// With time 0 or less the loop is skipped and alpha jumps to the target. Time advances
			// by CoreManager.realDeltaTime, not Time.deltaTime.
			while (passed < m_pFadeTime)
			{
				m_pWidget.alpha = Mathf.Lerp(from, to, passed / m_pFadeTime);

				yield return null;

				passed += CoreManager.realDeltaTime;
			}

			m_pWidget.alpha = to;

			// Only a fade off hides the object, and only after alpha reaches 0.
			if (!m_pTargetState)
				NGUITools.SetActive(gameObject, false);
		}

		// Fields
		public bool isActive
		{
			get { return m_pTargetState; }
		}
	}
}
