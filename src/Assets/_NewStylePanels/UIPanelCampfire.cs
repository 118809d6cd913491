/*
 * Shows a campfire entity's raw and cooked item slots, its fuel charge and its cooking progress,
 * and turns button clicks into recharge, take and toggle actions on that campfire. Awake checks
 * the serialized widgets and wires the buttons. Open accepts only campfire entities, refreshes the
 * toggle label and starts the UpdateStatus coroutine. OnCreateLink stores the campfire and
 * subscribes to its ON_COOKED signal so the slots refresh after cooking. The coroutine polls the
 * campfire once per frame while m_pCampfire is set and closes the interaction panel as soon as
 * Close or OnDestroyLinks clears it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace alrato {
	public class UIPanelCampfire : UIIPTopPanel {

		// private --------------------------------------------------------------
		[SerializeField]
		private UILabel m_pLabelCampfire = null;
		[SerializeField]
		private UIButton m_pBtnCharge = null;
		[SerializeField]
		private UIButton m_pBtnTake = null;
		[SerializeField]
		private UILabel m_pLabelTake = null;
		[SerializeField]
		private UIButton m_pBtnToggle = null;
		[SerializeField]
		private UILabel m_pLabelToggle = null;
		[SerializeField]
		private UISlotItem m_pRawSlot = null;
		[SerializeField]
		private UILabel m_pLabelRaw = null;
		[SerializeField]
		private UISlotItem m_pCookedSlot = null;
		[SerializeField]
		private UILabel m_pLabelCooked = null;
		[SerializeField]
		private UIStatusBar m_pChargeStatus = null;
		[SerializeField]
		private UIStatusBar m_pCookingStatus = null;

		/// <summary>
		/// Linked campfire. UpdToggleButton, ToggleFire and the UpdateStatus loop all stop doing
		/// anything once this is null.
		/// </summary>
		private Campfire m_pCampfire = null;

		/// <summary>
		/// Missing widgets are only logged and the panel keeps running; a button gets its click
		/// handler only when it is assigned.
		/// </summary>
		protected override void Awake () {
			base.Awake();

			if(m_pRawSlot == null) {
				Log.Error("\"Raw\" item slot is not set in: " + Tools.GetFullName(transform));
			}

			if(m_pCookedSlot == null) {
				Log.Error("\"Cooked\" item slot is not set in: " + Tools.GetFullName(transform));
			}

			if(m_pChargeStatus == null) {
				Log.Error("\"Charge\" status bar is not set in: " + Tools.GetFullName(transform));
			}

			if(m_pCookingStatus == null) {
				Log.Error("\"Cooking\" status bar is not set in: " + Tools.GetFullName(transform));
			}

			if(m_pBtnCharge == null) {
				Log.Error("\"Charge\" button is not set in: " + Tools.GetFullName(transform));
			} else {
				m_pBtnCharge.onClick.Add(new EventDelegate(Charge));
			}

			if(m_pBtnTake == null) {
				Log.Error("\"Take\" button is not set in: " + Tools.GetFullName(transform));
			} else {
				m_pBtnTake.onClick.Add(new EventDelegate(TakeCooked));
			}
			if(m_pBtnToggle == null) {
				Log.Error("\"Toggle\" button is not set in: " + Tools.GetFullName(transform));
			} else {
				m_pBtnToggle.onClick.Add(new EventDelegate(ToggleFire));
			}
		}

		public override void Open ( Entity e ) {
			if(e == null) {
				Log.Error("Entity for UIPanelCampfire.Open always must be not null! Error emmiter: " + Tools.GetFullName(transform));
				return;
			}

			// The entity must be of type Unit with subtype Campfire; any other entity is logged
			// and the panel is not opened.
			if(e.type != alrato.Entity.Type.Unit || e.subType != alrato.Entity.SubType.Campfire) {
				Log.Error("Entity for UIPanelCampfire.Open must be an Campfire entity! Error emmiter: " + Tools.GetFullName(transform));
				return;
			}

			base.Open(e);
			// This and the coroutine need m_pCampfire to be set by the time base.Open returns; if
			// it is still null the loop ends at once and closes the interaction panel.
			UpdToggleButton();
			StartCoroutine("UpdateStatus");
		}

		public override void Close () {
			base.Close();
			// Clearing the link makes UpdateStatus leave its loop on its next frame, and the loop
			// then closes the interaction panel.
			m_pCampfire = null;
		}

		public override void OnCreateLink ( ILinkable another ) {
			m_pCampfire = another as Campfire;
			if(m_pCampfire != null) {
				Tools.ConnectSignal(m_pCampfire, Campfire.ON_COOKED, this, OnCooked);	
			}
		}

		public override void OnDestroyLinks ( List <ILinkable> links ) {
			m_pCampfire = null;
		}

		public override void UpdateSlotsInfo () {
			if(m_pRawSlot != null) {
				// With no campfire linked, both slots are unbound (set to null).
				m_pRawSlot.inventorySlot = m_pCampfire == null ? null : m_pCampfire.inSlot;
				// UpdateStatus writes cooking progress only while the raw slot holds an item, so
				// this reset stops the bar from keeping its last value after the raw item is gone.
				if(m_pRawSlot.item == null && m_pCookingStatus != null) {
					m_pCookingStatus.currentValue = 0;
				}
			}

			if(m_pCookedSlot != null) {
				m_pCookedSlot.inventorySlot = m_pCampfire == null ? null : m_pCampfire.outSlot;
				// Take is enabled only when the cooked slot has an item.
				if(m_pBtnTake != null) {
					UITools.SetButtonState(m_pBtnTake, m_pCookedSlot.item != null);
				}
			}
		}

		public override void UpdateLang () {
			if(m_pLabelCampfire != null) {
				m_pLabelCampfire.text = Tr.T("Camp fire");
			}

			if(m_pLabelTake != null) {
				m_pLabelTake.text = Tr.T("Take");
			}

			if(m_pLabelRaw != null) {
				m_pLabelRaw.text = Tr.T("Raw");
			}

			if(m_pLabelCooked != null) {
				m_pLabelCooked.text = Tr.T("Cooked");
			}

			UpdToggleButton();
		}

		public override string panelName { get { return "Campfire"; } }

		/// <summary>
		/// Handler for the campfire's ON_COOKED signal: it rebinds the slots so the new cooked item
		/// and the emptied raw slot show up.
		/// </summary>
		private Value OnCooked ( CoreObject sender, int signalType, params Value[] optional ) {
			UpdateSlotsInfo();
			return true;
		}

		private void Charge () {
			if(Player.instance == null) {
				return;
			}

			// Takes the first player item that matches the campfire's energyItems and recharges
			// with a quantity of 1.
			InventoryItem foundFuel = Player.instance.inventory.Find(m_pCampfire.energyItems);
			if(foundFuel != null) {
				m_pCampfire.Recharge(foundFuel, 1);
				if(UIInteractionPanel.instance != null) {
					UIInteractionPanel.instance.UpdateAllSlots();
				}
			} else {
				SceneUIManager.ShowMessage("Player has nothing to charge camp fire.");
			}
		}

		private void TakeCooked () {
			if(Player.instance == null || m_pCookedSlot == null || m_pCookedSlot.item == null) {
				return;
			}

			// Adds only after CanAdd succeeds with the same flag. Otherwise a message names the
			// item and adds " xN" for stackable items, e.g. "Fish" with quantity 3 gives "Fish
			// x3".
			if(Player.instance.inventory.CanAdd(m_pCookedSlot.item, true)) {
				Player.instance.inventory.Add(m_pCookedSlot.item, true);
				if(UIInteractionPanel.instance != null) {
					UIInteractionPanel.instance.UpdateAllSlots();
				}
			} else {
				SceneUIManager.ShowMessage("Player can't take \"" + m_pCookedSlot.item.name + (m_pCookedSlot.item.storedSeparately ? string.Empty : " x" + m_pCookedSlot.item.quantity) + "\" from camp fire.");
			}
		}

		private void ToggleFire () {
			if(m_pCampfire == null) {
				return;
			}

			// Toggles the fire first so that the label below reads the new isActivated state.
			m_pCampfire.Toggle();
			UpdToggleButton();
		}

		private void UpdToggleButton () {
			if(m_pCampfire == null) {
				return;
			}

			if(m_pLabelToggle != null) {
				m_pLabelToggle.text = m_pCampfire.isActivated ? Tr.T("Choke fire") : Tr.T("Kindle fire");
			}
		}

		private IEnumerator UpdateStatus () {
			Debug.Log("Update started");
			while(m_pCampfire != null) {
				if(m_pChargeStatus != null) {
					m_pChargeStatus.currentValue = m_pCampfire.energyResource;
				}

				// Cooking progress is copied only while the input slot has an item; the charge bar
				// is updated on every frame.
				if(m_pCampfire.inSlot.inventoryItem != null && m_pCookingStatus != null) {
					m_pCookingStatus.currentValue = m_pCampfire.cookingProgress;
				}

				// Waits one frame between polls.
				yield return null;
			}

			Debug.Log("Update ended");
			SceneUIManager.instance.CloseInteractionPanel();
		}

	}
}
