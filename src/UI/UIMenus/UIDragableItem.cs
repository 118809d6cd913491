/*
 * Displays one inventory item in a UI slot and handles pressing, dragging, dropping and scrolling
 * on it. Drag state lives in static fields shared by all instances. OnPress records the source
 * slot and item, OnDrag shows and moves a drag icon until OnDragEnd clears the flag, and OnDragEnd
 * finds the target slot and emits ON_DRAG_N_DROP. The item setter refreshes the label, icon and
 * equip mark. For items stored separately and rechargeable, it also polls a status bar from a
 * coroutine that OnEnable restarts and OnDisable stops.
 */
using UnityEngine;
using System.Collections;


namespace alrato {

	[RequireComponent(typeof(UIWidget), typeof(Collider))]
	public class UIDragableItem : CoreObject {

		/// <summary>
		/// Signal id emitted on a drop; it is emitted only while linked with
		/// SceneUIHandler.instance, which Start sets up.
		/// </summary>
		public const int ON_DRAG_N_DROP = 501;

		/// <summary>
		/// Static, so only one drag is tracked at a time across all items. targetSlot keeps its
		/// value after a drop and has a public setter.
		/// </summary>
		private static UISlot s_sourceSlot = null, s_targetSlot;
		private static UIDragableItem s_item;
		private static bool s_dragInited;

		private UISlot m_pSlot;
		private InventoryItem m_pItem;

		private UIWidget m_pSelf;


		[SerializeField] private UISprite m_pBackground;
		[SerializeField] private UITexture m_pIcon;
		[SerializeField] private UILabel m_pLabel;
		[SerializeField] private UILabel m_pQuantity;
		[SerializeField] private UIRect m_pEquipMark;
		[SerializeField] private UIStatusBar m_pStatusBar;


		/// <summary>
		/// Whether the status coroutine should run; OnEnable uses it to restart the coroutine that
		/// OnDisable stopped.
		/// </summary>
		private bool m_pStatusUpdating;


		protected override void Awake() {
			base.Awake();
			m_pSelf = GetComponent<UIWidget>();
		}

		protected override void Start() {
			base.Start();
			Tools.CreateLink(this, SceneUIHandler.instance);
		}

		private void OnEnable() {
			UpdateItemInfo();
			if(m_pStatusUpdating)
				StartCoroutine("UpdateItemStatus");
		}

		private void OnDisable() {
			if(m_pStatusUpdating) StopCoroutine("UpdateItemStatus");
		}


		private void OnPress(bool pressed) {
			if(pressed) {
				if(!isItemInSlot) return;

				s_sourceSlot = m_pSlot;
				s_targetSlot = null;
				s_item = this;

				// Inventory slots also take the pressed item as their selection.
				if(m_pSlot.isInventory) (m_pSlot as UISlotInventory).selectedItem = this;
			}
			else {
				// On release with touch ID -2 and an item present, opens a context menu titled
				// with the item's name.
				if(global::UICamera.currentTouchID == -2 && m_pItem != null)
					SceneUIManager.instance.contextMenu.OpenMenu(m_pItem.name, new UIContextDragable(this));
			}
		}

		private IEnumerator OnDrag() {
			// Runs only for the first drag event while no drag is active, and only for an item in
			// a slot. The loop ends when OnDragEnd clears s_dragInited.
			if(dragInited || !isItemInSlot) yield break;

			s_dragInited = true;
			SceneUIManager.instance.ShowDragIcon(m_pItem);

			while(dragInited) {
				SceneUIManager.instance.UpdateDragIcon();
				yield return null;
			}
		}

		private void OnDragEnd() {
			s_dragInited = false;
			SceneUIManager.instance.HideDragIcon();
			
			// Without an item in a slot, the source slot is forgotten and nothing is emitted.
			if(!isItemInSlot) {
				s_sourceSlot = null;
				return;
			}

			if(global::UICamera.hoveredObject == null) return;
			
			// The drop target is the hovered UISlot or, when another item is hovered, that item's
			// slot.
			s_targetSlot = global::UICamera.hoveredObject.GetComponent<UISlot>();
			if(s_targetSlot == null) {
				UIDragableItem itm = global::UICamera.hoveredObject.GetComponent<UIDragableItem>();
				if(itm != null) s_targetSlot = itm.slot;
			}

			if(s_targetSlot == null || !s_targetSlot.canReceiveItem) return;

			// Dropping back on the source slot emits nothing.
			if(s_sourceSlot != s_targetSlot) {
				Debug.Log("Throwing " + item.info.name + " from " + sourceSlot + " to " + targetSlot);

				if(IsLinked(SceneUIHandler.instance)) EmitSignal(ON_DRAG_N_DROP);
				else Debug.LogError("UIDragableItem must be linked with SceneUIHandler.instance!");
			}
		}

		private void OnScroll(float delta) {
			if(m_pSlot != null) {
				// Wheel deltas go to the inventory's scroll view only when the slot is an
				// inventory, this object is active, and the inventory allows scrolling.
				if(m_pSlot.isInventory && NGUITools.GetActive(this)) {
					UISlotInventory inv = m_pSlot as UISlotInventory;
					if(inv != null) if(inv.canScroll)
						if(inv.scrollView != null) inv.scrollView.Scroll(delta);
				}
			}
		}


		/// <summary>
		/// Both methods change the collider only when its enabled state differs.
		/// </summary>
		public void Enable() { if(!collider.enabled) collider.enabled = true; }
		public void Disable() { if(collider.enabled) collider.enabled = false; }


		public void Init(UISlot s, InventoryItem i) {
			// Null arguments leave both slot and item unchanged.
			if(s == null || i == null) { return; }

			slot = s;
			item = i;
		}

		public void UpdateItemInfo() {
			if(m_pItem == null) {
				ResetItem();
				return;
			}

			if(m_pLabel != null) m_pLabel.text = m_pItem.info.name;
			UITools.SetItemTexture(m_pIcon, m_pItem);

			if(m_pQuantity != null)
				m_pQuantity.text = m_pItem.storedSeparately ? string.Empty : m_pItem.quantity.ToString();

			if(m_pEquipMark != null) {
				if(m_pItem.isEquiped && !m_pEquipMark.gameObject.activeSelf)
					NGUITools.SetActive(m_pEquipMark.gameObject, true);
				if(!m_pItem.isEquiped && m_pEquipMark.gameObject.activeSelf)
					NGUITools.SetActive(m_pEquipMark.gameObject, false);
			}

			if(m_pStatusBar != null && m_pItem.storedSeparately)
				m_pStatusBar.currentValue = m_pItem.resourceNormalized;
		}

		/// <summary>
		/// Clears the item, texts, icon and equip mark, but leaves the status bar as it is.
		/// </summary>
		public void ResetItem() {
			if(m_pItem != null) m_pItem = null;

			if(m_pLabel != null) m_pLabel.text = string.Empty;
			if(m_pIcon != null) m_pIcon.mainTexture = null;
			if(m_pQuantity != null) m_pQuantity.text = string.Empty;

			if(m_pEquipMark != null && m_pEquipMark.gameObject.activeSelf)
				NGUITools.SetActive(m_pEquipMark.gameObject, false);
		}

		private IEnumerator UpdateItemStatus() {
			if(m_pStatusBar == null) yield break;

			while(m_pStatusUpdating) {

				// Refreshes the bar from energyResourceNormalized and waits 0.25 through
				// Coroutine.WaitForRealSeconds between reads, until m_pStatusUpdating becomes
				// false.
				m_pStatusBar.currentValue = m_pItem.energyResourceNormalized;

				yield return StartCoroutine(Coroutine.WaitForRealSeconds(0.25f));
			}
		}


		public static UISlot sourceSlot { get { return s_sourceSlot; } }
		public static UISlot targetSlot { get { return s_targetSlot; } set { s_targetSlot = value; } }
		public static UIDragableItem sourceItem { get { return s_item; } }
		public static bool dragInited { get { return s_dragInited; } }

		public UISlot slot {
			get { return m_pSlot; }
			// Null is ignored, so the slot cannot be cleared through this setter.
			set { if(value != null) m_pSlot = value; }
		}

		public InventoryItem item {
			get { return m_pItem; }
			set {
				if(m_pItem != value)
					m_pItem = value;

				// The display refreshes even when the same item is assigned again.
				UpdateItemInfo();

				// Only separately stored items show the status bar. Polling runs only for
				// rechargeable ones and starts here only while the component is enabled; otherwise
				// OnEnable starts it later.
				if(value != null && value.storedSeparately) {
					m_pStatusUpdating = value.isRechargeable;

					if(m_pStatusBar != null) {
						if(!m_pStatusBar.gameObject.activeSelf)
							NGUITools.SetActive(m_pStatusBar.gameObject, true);

						if(value.isRechargeable && enabled)
							StartCoroutine("UpdateItemStatus");
					}
				}
				else {
					m_pStatusUpdating = false;

					if(m_pStatusBar != null && m_pStatusBar.gameObject.activeSelf)
						NGUITools.SetActive(m_pStatusBar.gameObject, false);
				}
			}
		} 


		/// <summary>
		/// Pressing and dragging do nothing unless both slot and item are set.
		/// </summary>
		public bool isItemInSlot { get { return m_pSlot != null && m_pItem != null; } }


		public override int objectType {
			get { return 3; }
		}

		public UIWidget widget { get { return m_pSelf; } }
		public UILabel label { get { return m_pLabel; } }
		public UILabel quantityLabel { get { return m_pQuantity; } }
		public UITexture icon { get { return m_pIcon; } }

	}

}
