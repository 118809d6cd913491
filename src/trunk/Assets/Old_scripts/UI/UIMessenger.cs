/*
 * A UIWindow that shows one message at a time. ShowMessage sets the text and a colour chosen by
 * LogType, then restarts MessageCoroutine. The coroutine opens the window and fades it in over
 * FADE_TIME, holds it, fades it out over the last FADE_TIME, and closes it. A new message arriving
 * while one is shown adjusts m_pDisplayTimeLeft so the alpha carries on from its current value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace alrato
{
	public class UIMessenger : UIWindow
	{
		#region Vars
		#region Editor
		
		private const float MESSAGE_DISPLAY_TIME 	= 4.2f;
		private const float FADE_TIME				= 0.4f;
		
		[SerializeField]
		private UILabel m_pLabel;
		
		#endregion 
		//------------------------------------------------------
		#region Game
		
		private float m_pDisplayTimeLeft;
		
		/// <summary>
		/// The label colour used for each log type.
		/// </summary>
		private Dictionary<LogType, Color> m_pMessageTypeColors = new Dictionary<LogType, Color>()
		{
			{LogType.Assert, Color.gray},
			{LogType.Error, Color.red},
			{LogType.Exception, Color.blue},
			{LogType.Log, Color.white},
			{LogType.Warning, Color.yellow}
		};

		#endregion
		//------------------------------------------------------
		#region Properties
		
		public bool awakened
		{
			get
			{
				return m_pAwakened;
			}
		}

		#endregion
		#endregion

		#region Initializations

		protected override void Awake()
		{
			base.Awake();
			if(m_pLabel == null)
			{
				Log.Error("UILabel component not set for UIMessager: " + Tools.GetFullName(transform));
			}

			// Starting transparent makes the first message fade in from zero.
			widget.alpha = 0f;
		}

		#endregion

		#region Messages

		public void ShowMessage(string message, LogType msgType)
		{
			if(m_pLabel == null || string.IsNullOrEmpty(message))
			{
				return;
			}
			
			m_pLabel.text = message;
			m_pLabel.color = m_pMessageTypeColors[msgType];

			if(gameObject.activeSelf)
			{
				StopCoroutine("MessageCoroutine");
				// For example, with 1.0 s left the time becomes 3.8, so the fade-in is skipped and
				// the message stays opaque. With 0.2 s left, mid fade-out at alpha 0.5, the time
				// becomes 4.0 and the fade-in resumes from 0.5.
				m_pDisplayTimeLeft = MESSAGE_DISPLAY_TIME - ((m_pDisplayTimeLeft < FADE_TIME)? m_pDisplayTimeLeft : FADE_TIME); //leave at least FADE_TIME to fade out:
			}
			else
			{
				NGUITools.SetActive(gameObject, true);
				m_pDisplayTimeLeft = MESSAGE_DISPLAY_TIME;
			}

			StartCoroutine("MessageCoroutine");
		}
		
		private IEnumerator MessageCoroutine()
		{
			Open();
			
			while(m_pDisplayTimeLeft > 0f)
			{
				// Fade-in runs during the first FADE_TIME and only while the window is not yet
				// opaque.
				if(MESSAGE_DISPLAY_TIME - m_pDisplayTimeLeft < FADE_TIME && widget.alpha < 1f)
				{
					widget.alpha = Mathf.Clamp01(widget.alpha + CoreManager.realDeltaTime / FADE_TIME);
					
					m_pDisplayTimeLeft -= CoreManager.realDeltaTime;
					yield return null;
				}
				else if(m_pDisplayTimeLeft <= FADE_TIME)
				{
					// Alpha tracks the remaining time: 0.2 s left gives 0.5.
					widget.alpha = m_pDisplayTimeLeft / FADE_TIME;
					
					m_pDisplayTimeLeft -= CoreManager.realDeltaTime;
					yield return null;
				}
				else
				{
					// One real-time wait jumps to the start of the fade-out. For example, from 4.2
					// s left it waits 3.8 s.
					float waitTime = m_pDisplayTimeLeft - FADE_TIME;
					
					m_pDisplayTimeLeft -= waitTime;
					yield return StartCoroutine(Coroutine.WaitForRealSeconds(waitTime));
				}
			}
			// Ensures the window is fully transparent before it closes.
			widget.alpha = 0f;
			Close();
		}
		#endregion
	}
}
