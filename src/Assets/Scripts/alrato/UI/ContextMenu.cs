using System;
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// UI Context makes it easier to create context menus
	/// </summary>
	public abstract class UIContext
	{
		/// <summary>
		/// actions that should end up in a context menu
		/// </summary>
		UIContext.Action[] m_pActions = null;
		/// <summary>
		/// Source of truth for the menu; m_pActions is only a cached array built from this list on
		/// first read.
		/// </summary>
		List<UIContext.Action> m_pActionList = new List<UIContext.Action> ();

		/// <summary>
		/// Protected constructor that prevents developers from calling this directly.
		/// </summary>
		protected UIContext ()
		{
		}

		/// <summary>
		/// Adds an action
		/// </summary>
		/// <param name="a">
		/// An object of type Action
		/// </param>
		public void AddAction (UIContext.Action a)
		{
			// A null action is ignored, so the result of Action.Create, which may be null, can be
			// passed straight in.
			if (a == null) {
				return;
			}
			// Drop the cached array so the next read of actions includes the new entry.
			m_pActions = null;
			m_pActionList.Add (a);
		}

		/// <summary>
		/// Creates and adds an action
		/// </summary>
		/// <param name="label">
		/// Label to display on screen
		/// </param>
		/// <param name="callback">
		/// Callback to call on execution
		/// </param>
		/// <param name="closeAfter">
		/// Close context menu after execution
		/// </param>
		public void AddAction (string label, EventDelegate.Callback callback, bool closeAfter = true)
		{
			// Unlike Action.Create, this path does not reject a null label or callback.
			this.AddAction (new Action (label, callback, closeAfter));
		}

		/// <summary>
		/// Clears the actions
		/// </summary>
		public void ClearActions ()
		{
			m_pActions = null;
			m_pActionList.Clear ();
		}

		/// <summary>
		/// Returns the same array instance until AddAction or ClearActions is called, so writes to
		/// its elements are seen by later readers.
		/// </summary>
		public UIContext.Action[] actions {
			get {
				if (m_pActions == null) {
					m_pActions = m_pActionList.ToArray ();
				}
				return m_pActions;
			}
		}

		public class Action
		{
			string m_pLabelText = null;
			EventDelegate.Callback m_pCallback = null;
			bool m_pCloseContextMenu = true;

			public Action (string label, EventDelegate.Callback callback, bool closeAfter = true)
			{
				m_pLabelText = label;
				m_pCallback = callback;
				m_pCloseContextMenu = closeAfter;
			}
			
			/// <summary>
			/// Creates a new action instance
			/// </summary>
			/// <param name="label">
			/// Label to display on screen
			/// </param>
			/// <param name="callback">
			/// Callback to call on execution
			/// </param>
			/// <param name="closeAfter">
			/// Close context menu after execution
			/// </param>
			public static UIContext.Action Create (string label, EventDelegate.Callback callback, bool closeAfter = true)
			{
				// Returns null instead of an action without a label or callback.
				if (label == null || callback == null) {
					return null;
				}
				return new UIContext.Action (label, callback, closeAfter);
			}

			public string labelText { get { return m_pLabelText; } }
			public EventDelegate.Callback callback { get { return m_pCallback; } }
			public bool closeContextMenu { get { return m_pCloseContextMenu; } }
		}
	}

	/// <summary>
	/// UI context dragable. Used for inventory context menu
	/// </summary>
	public class UIContextDragable : UIContext
	{
		UIDragableItem m_pActiveItem = null;

		public UIContextDragable (UIDragableItem dragableItem)
		{

			// With no item the menu stays empty, with not even Cancel, and m_pActiveItem stays
			// null.
			if (dragableItem == null || dragableItem.item == null) {
				return;
			}
			
			this.m_pActiveItem = dragableItem;
			var _item = dragableItem.item;
			
			// Actions are added in display order; Drop and Cancel always come last.
			if (_item.isEquiped) {
				this.AddAction ("Unequip", Unequip);
			}

			// A usable item that is also placeable gets no Use entry.
			if (_item.isUsable && !_item.isPlaceable) {
				this.AddAction ("Use", UseItem);
			}

			if (_item.isBreakable) {
				this.AddAction ("Break", BreakItem);
			}

			if (_item.isRechargeable) {
				this.AddAction ("Recharge", Recharge);
			}
			this.AddAction ("Drop", DropItem);
			this.AddAction ("Cancel", ContextMenu.instance.Close);
		}

		void Unequip ()
		{
			var _selectedEntity = this.m_pActiveItem.slot.ownerEntity;
			_selectedEntity.EquipSlot (this.m_pActiveItem.item.slot, null);
			SceneUIManager.instance.UpdateAllSlots ();
		}

		void UseItem ()
		{
			if (Player.instance != null) {
				Player.instance.UseItem (this.m_pActiveItem.item);
			}
			SceneUIManager.instance.UpdateAllSlots ();
		}

		void BreakItem ()
		{
			// Breaking takes two steps: the amount selector opens first, and its confirmation
			// calls BreakItemImmediately, which reads the chosen amount.
			AmountSelector.instance.Open (this.m_pActiveItem.item, this.BreakItemImmediately);
		}

		void BreakItemImmediately ()
		{
			List<InventoryItem> _generatedItems = null;
			ItemTools.BreakItem (this.m_pActiveItem.item, AmountSelector.instance.selectedAmount, out _generatedItems);
			SceneUIManager.instance.UpdateAllSlots ();
		}

		void DropItem ()
		{
			var _selectedEntity = this.m_pActiveItem.slot.ownerEntity;
			if (_selectedEntity != null) {
				AmountSelector.instance.Open (this.m_pActiveItem.item, this.DropItemImmediately);
			}
		}

		void DropItemImmediately ()
		{
			var _selectedEntity = this.m_pActiveItem.slot.ownerEntity;
			// The owner is checked again because it is read afresh when the amount is confirmed.
			if (_selectedEntity != null) {
				InventoryItem _item = this.m_pActiveItem.item;

				// An item stored separately is dropped whole and the selected amount is ignored;
				// otherwise Subtract splits off that amount.
				_selectedEntity.DropItem (_item.storedSeparately ? _item : Inventory.Subtract(_item, AmountSelector.instance.selectedAmount));
				SceneUIManager.instance.UpdateAllSlots ();
			}
		}

		void Recharge ()
		{
			if (ItemTools.RechargeItem (this.m_pActiveItem.item)) {
				SceneUIManager.instance.UpdateAllSlots ();
			} else {
				SceneUIManager.ShowMessage ("Player has nothing to recharge it!");
			}
		}
	}

	public class UIContextEntity : UIContext
	{
		Entity m_pActiveEntity = null;

		/// <summary>
		/// Builds a context menu for entity
		/// </summary>
		/// <param name="entity">
		/// A <see cref="Entity"/>
		/// </param>
		public UIContextEntity (Entity entity)
		{
			// A null entity gives an empty menu with no Cancel entry.
			if (entity == null) {
				return;
			}
			
			this.m_pActiveEntity = entity;
			
			if (entity.canPickup) {
				this.AddAction ("Pick up", PickUpItem);
			}

			if (entity.isLootable) {
				this.AddAction ("Search", Loot);
			}

			// Switch by entity type first
			switch (entity.type) {
			case EntityType.ITEM_HOLDER:
				this.AddAction ("Drive", GetInto);
				break;
			case EntityType.USABLE:
				switch (entity.subType) {
				case TerminalEntity.C_SUBTYPE:
					break;
				case RadiostationEntity.C_SUBTYPE:
					break;
				case RepairableEntity.C_SUBTYPE:
					break;
				case alrato.Campfire.C_SUBTYPE:
					alrato.Campfire _campfire = this.m_pActiveEntity as alrato.Campfire;
					if (_campfire != null) {
						this.AddAction ("Inspect", UseCampfire);
						// The label reflects the campfire's state when the menu is built, not when
						// the entry is clicked.
						this.AddAction (_campfire.isActivated ? "Snuff out" : "Set fire", Toggle);

					}
					break;
				case StoryReaderEntity.C_SUBTYPE:
					break;
				}
				break;
			case EntityType.STRUCTURE:
				switch (entity.subType) {
				case Building.C_SUBTYPE:
					break;
				case Door.C_SUBTYPE:
					Door _door = entity as Door;
					if (_door != null) {
						// Closing counts as closed and Opening as opened, so these four states
						// each get exactly one door action; any other status gets neither.
						if(_door.status == DoorStatus.Closed || _door.status == DoorStatus.Closing)
							this.AddAction("Open door", Toggle);
						if(_door.status == DoorStatus.Opened || _door.status == DoorStatus.Opening)
							this.AddAction("Close door", Toggle);
					}
					break;
				}
				break;
			}
			
			// Cancel is always the last entry for a non-null entity.
			this.AddAction ("Cancel", Player.instance.FinishUse);
		}

		void PickUpItem ()
		{
            Player.instance.PickupEntity(m_pActiveEntity); 
			Player.instance.FinishUse ();
		}

		void Loot ()
		{	
			SceneUIManager.instance.OpenInteractionPanel ("Loot");
		}

		void UseCampfire ()
		{
			SceneUIManager.instance.OpenInteractionPanel ("Campfire");
		}

		void GetInto ()
		{
			Player.instance.ToEntity (this.m_pActiveEntity);
			Player.instance.FinishUse ();

		}

		void Toggle ()
		{
			this.m_pActiveEntity.Toggle ();
			Player.instance.FinishUse ();
		}
	}
}
