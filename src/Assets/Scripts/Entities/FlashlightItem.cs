/*
 * Keeps the flashlight's on/off state and energy in its FlashlightItemData and drives the Light
 * from them. UpdateLight enables the Light only when the flashlight is activated, visible and not
 * a phantom. It is re-run after Spawn, after every Activate and after every visibility change.
 * While the light shines, Update drains energy each unpaused frame; at zero it switches off and
 * refreshes the linked inventory item.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The flashlight gadget: its light shines while it is switched on, shown and has energy; the energy runs down
	/// while it shines.
	/// </summary>
	[AddComponentMenu("CyroZo/Items/Flashlight")]
	public class FlashlightItem : Item
	{
		#region Fields
		public Light m_light = null;
		#endregion

		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();

			// With no Light set in the inspector, the first Light among the children is taken,
			// inactive ones included.
			if (m_light == null)
			{
				m_light = GetComponentInChildren<Light>(true);
			}
		}

		public override void Spawn(BaseEntityData data)
		{
			base.Spawn(data);

			UpdateLight();
		}

		protected void Update()
		{
			if (CoreManager.isPaused)
			{
				return;
			}

			FlashlightItemData data = flashlightData;
			if (data == null || !data.activated || !m_pVisible || m_pIsPhantom)
			{
				return;
			}

			// With a zero or negative consumption time the energy is never drained, but an already
			// empty flashlight is still switched off below.
			float time = data.energyConsumptionTime;
			if (time > 0.0f)
			{
				data.energyResource = Mathf.Max(0.0f, data.energyResource - Tools.DeltaValue01(time, CoreManager.logicDeltaTime));
			}

			// Running out switches the data off and hides the light, then refreshes the inventory
			// item so its shown state matches.
			if (data.energyResource <= 0.0f)
			{
				data.activated = false;
				UpdateLight();

				if (m_pInventoryItem != null)
				{
					m_pInventoryItem.Update();
				}
			}
		}
		#endregion

		#region Entity
		public override bool Activate(ActivationData data)
		{
			FlashlightItemData flashlight = flashlightData;
			if (flashlight == null)
			{
				return false;
			}

			// Activation and Active switch on, Toggle flips the stored state, and Deactivation and
			// Inactive switch off.
			bool on;
			switch (data.type)
			{
			case ActivationType.Activation:
			case ActivationType.Active:
				on = true;
				break;

			case ActivationType.Toggle:
				on = !flashlight.activated;
				break;

			default:
				on = false;
				break;
			}

			// Only switching on can fail: without energy the flashlight is forced off and false is
			// returned, while switching off always returns true.
			if (on && !isCharged)
			{
				flashlight.activated = false;
				UpdateLight();
				return false;
			}

			flashlight.activated = on;
			UpdateLight();

			return true;
		}

		public override void UpdateVisible()
		{
			base.UpdateVisible();

			UpdateLight();
		}

		protected void UpdateLight()
		{
			if (m_light != null)
			{
				m_light.enabled = isActivated && m_pVisible && !m_pIsPhantom;
			}
		}
		#endregion

		#region Properties
		public FlashlightItemData flashlightData
		{
			get { return baseEntityData as FlashlightItemData; }
		}

		public override bool isActivated
		{
			get { return flashlightData != null && flashlightData.activated; }
		}

		public bool isCharged
		{
			get { return flashlightData != null && flashlightData.energyResource > 0.0f; }
		}

		public new Light light
		{
			get { return m_light; }
		}
		#endregion
	}
}
