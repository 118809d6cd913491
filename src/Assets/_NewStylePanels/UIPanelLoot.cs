/*
 * Shows a lootable entity's inventory in a linked inventory slot widget, with an icon for the
 * selected item and a Take all button. Awake links the slot widget and subscribes to its
 * item-selection signal. OnCreateLink subscribes to the entity's inventory remove and update
 * signals so the slot redraws when the contents change. Open resets the filter, binds the entity's
 * inventory and clears the selected icon.
 */
using UnityEngine;

namespace alrato {
	public class UIPanelLoot : UIIPTopPanel {

		// private --------------------------------------------------------------
		[SerializeField]
		private UILabel m_pLabelEntityName = null;
		[SerializeField]
		private UILabel m_pLabelTakeAll = null;
		[SerializeField]
		private UIButton m_pBtnTakeAll = null;
		[SerializeField]
		private UITexture m_pSelectedItemIcon = null;

		[SerializeField]
		private UISlotInventory m_pInventorySlot = null;

		protected override void Awake () {
			base.Awake();

			if(m_pInventorySlot == null) {
				Log.Error("Inventory slot is not set in UIPanelLoot. Panel will not work correctly!\n" + Tools.GetFullName(transform));
			}

			if(m_pBtnTakeAll == null) {
				Log.Error("\"Take all\" button is not set in: " + Tools.GetFullName(transform));
			} else {
				m_pBtnTakeAll.onClick.Add(new EventDelegate(TakeAll));
			}
			if(m_pInventorySlot != null) {
				// The link lets the slot widget and this panel react to each other; the selection
				// signal drives the icon.
				Tools.CreateLink(this, m_pInventorySlot);
				Tools.ConnectSignal(m_pInventorySlot, UISlotInventory.ON_SELECT_ITEM, this, ShowInventoryItemInfo);
			}
		}

		public override void Open ( Entity e ) {
			if(e == null) {
				Log.Error("Entity for UIPanelLoot.Open always must be not null! Error emmiter: " + Tools.GetFullName(transform));
				return;
			}

			// Entities that are not lootable are logged and the panel is not opened.
			if(!e.isLootable) {
				Log.Error("Entity for UIPanelLoot.Open must be Lootable! Error emmiter: " + Tools.GetFullName(transform));
				return;
			}

			base.Open(e);

			if(m_pLabelEntityName != null) {
				m_pLabelEntityName.text = Tr.T(e.name);
			}


			if(m_pInventorySlot == null) {
				return;
			}

			// The filter is reset to show everything before the inventory is bound.
			m_pInventorySlot.FilterByAll();
			m_pInventorySlot.inventory = m_pSlotsEntity.inventory;
			// Called with no optional values, so no item is selected and the icon is reset.
			ShowInventoryItemInfo(this, UISlotInventory.ON_SELECT_ITEM, null);
		}

		public override void OnCreateLink ( ILinkable another ) {
			Entity entity = another as Entity;

			if(entity != null) {
				Tools.ConnectSignal(entity, alrato.Entity.ON_REMOVE_INVENTORY_ITEMS, this, OnChangeInventory);
				Tools.ConnectSignal(entity, alrato.Entity.ON_UPDATE_INVENTORY_ITEMS, this, OnChangeInventory);
			}
		}

		public override void UpdateSlotsInfo () {
			if(m_pInventorySlot != null) {
				// With no entity, the slot is unbound (set to null).
				m_pInventorySlot.inventory = slotsEntity == null ? null : slotsEntity.inventory;
			}
		}

		public Value ShowInventoryItemInfo ( CoreObject sender, int signalType, params Value[] optional ) {
			// Returns false for any other signal and leaves the icon as it is.
			if(signalType != UISlotInventory.ON_SELECT_ITEM) {
				return false;
			}

			UIDragableItem item = Tools.GetOptionalAs<UIDragableItem>(0, optional);
			UITools.SetItemTexture(m_pSelectedItemIcon, item == null ? null : item.item);
			return true;
		}

		private Value OnChangeInventory ( CoreObject sender, int signalType, params Value[] optional ) {
			if(m_pInventorySlot != null) {
				m_pInventorySlot.UpdateSlot();
			}

			return true;
		}

		/// <summary>
		/// Takes from SceneUIManager.useTargetEntity rather than from the panel's entity. The sound
		/// plays and the slots refresh only when TakeAllFrom reports success.
		/// </summary>
		private static void TakeAll () {
			if(Player.instance == null || SceneUIManager.useTargetEntity == null) {
				return;
			}

			if(Player.instance.inventory.TakeAllFrom(SceneUIManager.useTargetEntity.inventory)) {
				SceneUIManager.PlaySound("looting");
				if(UIInteractionPanel.instance != null) {
					UIInteractionPanel.instance.UpdateAllSlots();
				}
			}
		}

		public override void UpdateLang () {
			if(m_pLabelTakeAll != null) {
				m_pLabelTakeAll.text = Tr.T("Take all");
			}
		}

		public override string panelName { get { return "Loot"; } }
	}
}
