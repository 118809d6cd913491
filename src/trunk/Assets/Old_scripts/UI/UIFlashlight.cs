/*
 * Shows the player's flashlight state on the HUD. Start caches Player.instance, and Update then
 * reads that cached player's flashlight every frame. Update hides or shows the icon, swaps its
 * sprite when the flashlight turns on or off, and sets the energy bar's fill and colour. It also
 * posts a recharge hint once per uncharged period and starts the Blinking coroutine at low energy.
 * Update, Blinking and OnDisable share the m_pBlinkingNow flag, so only one blink loop runs at a
 * time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace alrato
{
	public class UIFlashlight : MonoBehaviour
	{
		#region Vars
		
		/// <summary>
		/// Start falls back to this threshold when the inspector value is above 0.5.
		/// </summary>
		private const float DEFAULT_BLINK_START = 0.2f;
		
		/// <summary>
		/// Holds the last on/off state written to the sprite, so spriteName changes only when the
		/// state flips. It starts false, so an initially-off flashlight keeps whatever sprite the
		/// scene assigned.
		/// </summary>
		private bool m_pIsOn;
		/// <summary>
		/// Set when the recharge hint is shown and cleared once the flashlight is charged again, so
		/// the hint appears once per uncharged period.
		/// </summary>
		private bool m_pFlashlightRemindOn;
		
		/// <summary>
		/// True while Blinking runs. OnDisable clears it, which ends the loop at its next check and
		/// lets Update start a fresh one later.
		/// </summary>
		private bool m_pBlinkingNow;

		[SerializeField]
		private UISprite m_pFlashlightSprite;
		[SerializeField]
		private UISprite m_pFlashlightEnergySprite;
		
		[SerializeField]
		public float m_pBlinkStart = DEFAULT_BLINK_START;
		[SerializeField]
		private float m_pBlinkSpeed = 1.5f;
		
		private Player m_pPlayer;
		private InventoryItem m_pFlashlight;
		
		#endregion

		#region Initializations

		void Start()
		{
			// Cached once here. Update never re-reads Player.instance, so the player must exist
			// before this Start runs.
			m_pPlayer = Player.instance;
			if(m_pPlayer == null)
			{
				Debug.LogError("UIFlashlight must be enabled only when Player.instance is NOT null!\n" + Tools.GetFullName(transform));
			}
			// For example, an inspector value of 0.8 becomes 0.2.
			if(m_pBlinkStart > 0.5f)
			{
				m_pBlinkStart = DEFAULT_BLINK_START;
			}

			if(m_pFlashlightSprite == null)
			{
				Debug.LogError("Flashlight Sprite is not assigned/found!\n" + Tools.GetFullName(transform));
			}
			
			if(m_pFlashlightEnergySprite == null)
			{
				Debug.LogError("Flashlight Energy Sprite is not assigned/found!\n" + Tools.GetFullName(transform));
			}
		}
		
		#endregion
		
		#region Messages

		void OnDisable()
		{
			m_pBlinkingNow = false;
		}

		void Update()
		{
			//errors:
			if(m_pFlashlightSprite == null || m_pFlashlightEnergySprite == null)
			{
				return;
			}

			//conditions
			if(m_pPlayer == null || m_pPlayer.isDead)
			{
				// With no player, or a dead one, the icon is hidden and nothing else is updated.
				NGUITools.SetActive(m_pFlashlightSprite.gameObject, false);
				return;
			}

			if(m_pPlayer.flashlight == null)
			{
				if(m_pFlashlightSprite.gameObject.activeSelf)
				{
					NGUITools.SetActive(m_pFlashlightSprite.gameObject, false);
				}
				return;
			}

			// Re-caches the item when the player's flashlight item changes. Blinking's loop reads
			// this field, so a swap takes effect mid-blink.
			if(m_pFlashlight != m_pPlayer.flashlight.inventoryItem)
			{
				m_pFlashlight = m_pPlayer.flashlight.inventoryItem;
			}

			if(m_pFlashlight == null)
			{
				if(m_pFlashlightSprite.gameObject.activeSelf)
				{
					NGUITools.SetActive(m_pFlashlightSprite.gameObject, false);
				}
				return;
			}
			
			if(!m_pFlashlightSprite.gameObject.activeSelf)
			{
				NGUITools.SetActive(m_pFlashlightSprite.gameObject, true);
			}
			
			//change Sprite:
			if(m_pPlayer.flashlight.item.isActivated)
			{
				// For example, a fill of 0.25 lerps to colour (1, 0.25, 0.25): red at empty, white
				// at full.
				if(!m_pIsOn)
				{
					m_pIsOn = true;
					m_pFlashlightSprite.spriteName = "FlashlightOn";
				}
			}
			else
			{
				if(m_pIsOn)
				{
					m_pIsOn = false;
					m_pFlashlightSprite.spriteName = "FlashlightOff";
				}
			}
			
			//update UI energy
			m_pFlashlightEnergySprite.fillAmount = m_pFlashlight.energyResourceNormalized;
			// The colour is driven from fillAmount, not from the energy value read directly.
			m_pFlashlightEnergySprite.color = Color.Lerp(Color.red, Color.white, m_pFlashlightEnergySprite.fillAmount);
			
			if(m_pPlayer.flashlight.isCharged)
			{
				if(m_pFlashlightRemindOn)
				{
					m_pFlashlightRemindOn = false;
				}
			}
			else
			{
				if(!m_pFlashlightRemindOn)
				{
					// The hint joins translated words with the key name bound to the "flashlight"
					// control.
					SceneUIManager.ShowMessage(Tr.T("Hold") + " \"" + Control.GetText("flashlight") + "\": " + Tr.T("recharge flashlight"));
					m_pFlashlightRemindOn = true;
				}
			}
			
			// The flag check stops a new coroutine from being started every frame while one is
			// already blinking.
			if(!m_pBlinkingNow && m_pFlashlight.energyResourceNormalized <= m_pBlinkStart)
			{
				StartCoroutine("Blinking");
			}
		}

		#endregion

		#region Blinking

		private IEnumerator Blinking()
		{
			// Repeats Update's guard, so a coroutine started by name while another runs exits at
			// once.
			if(m_pBlinkingNow || m_pFlashlightSprite == null || m_pFlashlightEnergySprite == null || m_pFlashlight == null)
			{
				yield break;
			}

			m_pBlinkingNow = true;
			InventoryItem flashlight = m_pPlayer.flashlight.inventoryItem;

			float timePassed = CoreManager.realDeltaTime;
			// The loop ends when OnDisable clears the flag, the item is gone, or energy rises to
			// the threshold.
			while(m_pBlinkingNow && m_pFlashlight != null && m_pFlashlight.energyResourceNormalized < m_pBlinkStart)
			{
				// The result is a triangle wave on alpha. For example, with speed 1.5: timePassed
				// 0.3 gives point 0.2 and alpha 0.6; timePassed 0.75 gives point 0.5 and alpha 0;
				// timePassed 1.2 gives point 0.8 and alpha 0.6.
				float timePoint = (timePassed % m_pBlinkSpeed) / m_pBlinkSpeed; //imagine that we have segment in which point moves
				m_pFlashlightEnergySprite.alpha = (timePoint > 0.5f) ? (timePoint - 0.5f) / 0.5f : 1f - (timePoint / 0.5f); 
				yield return null; //working every frame to show every frame
				timePassed += CoreManager.realDeltaTime;
			}
			// Restores full opacity and clears the flag, so Update can start blinking again.
			m_pFlashlightEnergySprite.alpha = 1f;
			m_pBlinkingNow = false;
		}

		#endregion
	}
}
