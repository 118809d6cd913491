/*
 * Routes the scene's UI actions: item drag-and-drop between inventory and equipment slots, the
 * player's "use" action on world entities, and the text hints for the action button. All
 * drag-and-drop state lives in static fields of UIDragableItem (source item, source slot, target
 * slot), which OnSlotDragDrop, CanAccept and SlotDragDrop each read again. OnCreateLink wires a
 * linked UIDragableItem's drop signal to OnSlotDragDrop. A move between slots of different owners,
 * for an item not stored separately, is deferred: AmountSelector gets CanAccept as its check and
 * SlotDragDrop as its completion. ProcessUseEntity branches on entity type and subtype and hands
 * lock handling to TryOpenLock, and the first instance to wake is exposed through the static
 * instance property.
 */
using UnityEngine;
using System.Collections.Generic;

namespace alrato {
    /// <summary>
    /// Handler of UI notifications and events in game scene.
    /// </summary>
    public class SceneUIHandler : UIHandler {
        /// <summary>
        /// Set by the first handler to run Awake; any later copy destroys itself instead of
        /// replacing it, and nothing here clears it.
        /// </summary>
        private static SceneUIHandler s_instance = null;

        protected override void Awake() {
            // Base initialization runs before the singleton check, so even a duplicate runs it
            // before being destroyed.
            base.Awake();
            if (s_instance == null) {
                s_instance = this;
            }
            else {
                Debug.LogError("There must be only one SceneUIHandler!!! This copy " +
                    "on gameObject:\n" + Tools.GetFullName(transform) +
                    "\nwill be destroyed!");
                // Destroy(this) removes only this component, not its GameObject; the return keeps
                // the duplicate from doing anything more in Awake.
                Destroy(this);
                return;
            }
        }

        protected override void Start() {
            base.Start();
        }

        /// <summary>
        /// Called when the new link between two objects is created.
        /// Here we process linked UI events.
        /// </summary>
        public override void OnCreateLink(ILinkable another) {
            // Only UIDragableItem links are wired; for any other ILinkable the as-cast yields null
            // and the link is ignored.
            UIDragableItem item = another as UIDragableItem;

            if (item != null) {
                Tools.ConnectSignal(item, UIDragableItem.ON_DRAG_N_DROP, this, OnSlotDragDrop);
            }
        }

        /// <summary>
        /// Called when user attempts to drop and item dragging in one inventory slot to another.
        /// If allowed, the item is transferring from one slot to another.
        /// </summary>
        /// <param name="sender">Sender of the signal.</param>
        /// <param name="eventType">Signal type.</param>
        /// <param name="optional">Optional arguments.</param>
        /// <returns>True if item can be transferred from one slot to another.</returns>
        public Value OnSlotDragDrop(CoreObject sender, int eventType, params Value[] optional) {
            // Returning false (converted to Value) rejects the drop; all four parts of the shared
            // drag state must be present to have something to move and somewhere to put it.
            if (UIDragableItem.sourceItem == null || UIDragableItem.sourceItem.item == null ||
                UIDragableItem.sourceSlot == null || UIDragableItem.targetSlot == null) {
                return false;
            }
            if (!UIDragableItem.targetSlot.canReceiveItem) {
                return false;
            }
            // An equipment slot must be bound to an inventory slot before it can take an item; the
            // cast assumes every isInventoryItem slot is a UISlotItem.
            if (UIDragableItem.targetSlot.isInventoryItem && (UIDragableItem.targetSlot as UISlotItem).inventorySlot == null) {
                return false;
            }
            // Separately stored items skip amount selection and are moved whole at once.
            if (UIDragableItem.sourceItem.item.storedSeparately) {
                SlotDragDrop();
                return true;
            }
            // This check comes before the owner comparison, so with no AmountSelector even a
            // same-owner move of a stackable item is rejected.
            if (AmountSelector.instance == null) {
                return false;
            }
            // Same owner moves the whole stack now. A different owner opens the selector, and the
            // true return only means the drop was accepted; the move itself happens later, when
            // the selector calls back into SlotDragDrop.
            if (UIDragableItem.sourceSlot.ownerEntity == UIDragableItem.targetSlot.ownerEntity) {
                SlotDragDrop();
            }
            else {
                AmountSelector.instance.Open(UIDragableItem.sourceItem.item, SlotDragDrop, CanAccept);
            }
            return true;
        }

        /// <summary>
        /// True if item being dragged can be stored inside target slot.
        /// </summary>
        private bool CanAccept() {
            // Called by AmountSelector while the user picks an amount, so the static drag state is
            // validated again rather than trusted from the original drop.
            if (UIDragableItem.sourceItem == null || UIDragableItem.sourceItem.item == null ||
                UIDragableItem.sourceSlot == null || UIDragableItem.targetSlot == null) {
                return false;
            }
            if (UIDragableItem.sourceSlot.ownerEntity == UIDragableItem.targetSlot.ownerEntity) {
                return true;
            }
            // For cross-owner moves, asks whether the target owner's inventory can take
            // selectedAmount units of the dragged item; same-owner moves were already accepted
            // above.
            return UIDragableItem.targetSlot.ownerEntity.inventory.CanAdd(UIDragableItem.sourceItem.item, AmountSelector.instance.selectedAmount, true);
        }

        /// <summary>
        /// Completes the item dragging process between two slots of UI.
        /// </summary>
        private void SlotDragDrop() {
            // May run later as the selector's callback, so the shared drag state is checked again
            // before being copied into locals.
            if (UIDragableItem.sourceItem == null || UIDragableItem.sourceItem.item == null ||
                UIDragableItem.sourceSlot == null || UIDragableItem.targetSlot == null) {
                return;
            }
            UISlot sourceSlot = UIDragableItem.sourceSlot;
            UISlot targetSlot = UIDragableItem.targetSlot;
            InventoryItem item = UIDragableItem.sourceItem.item;

            if (!targetSlot.canReceiveItem) {
                return;
            }
            if (targetSlot.isInventoryItem) {
                UISlotItem targetItemSlot = targetSlot as UISlotItem;
                // Dropping an item onto the equipment slot that already holds that same instance
                // does nothing.
                if (targetItemSlot.item != null && targetItemSlot.item == item) {
                    return;
                }
            }
            // Units being moved: the whole stack for same-owner or separately stored items,
            // otherwise the amount chosen in the selector.
            int sourceItemCount = 0;
            bool isExternalSource = sourceSlot.ownerEntity != targetSlot.ownerEntity;

            if (!isExternalSource || item.storedSeparately) {
                sourceItemCount = item.quantity;
            }
            else {
                // For example, with a stack of 10 and 3 selected, sourceItemCount is 3 and
                // Subtract supplies the item to move, which may be a different instance; with 3 of
                // 3 selected the original item is moved.
                sourceItemCount = AmountSelector.instance.selectedAmount;
                if (item.quantity > sourceItemCount) {
                    item = Inventory.Subtract(item, sourceItemCount);
                }
            }
            // Drag & drop to and from inventory.
            if (sourceSlot.isInventory) {
                // Inventory-to-inventory: items are added only when the two inventories differ.
                // Within one inventory nothing changes, but the looting and refresh steps below
                // still run.
                UISlotInventory sourceInvSlot = sourceSlot as UISlotInventory;

                if (targetSlot.isInventory) {
                    UISlotInventory targetInvSlot = targetSlot as UISlotInventory;

                    if (sourceInvSlot.inventory != targetInvSlot.inventory) {
                        // A failed add returns early, so neither the sound nor the window refresh
                        // happens.
                        if (!targetInvSlot.inventory.Add(new List<InventoryItem>() { item }, true)) {
                            return;
                        }
                    }
                }
                else if (targetSlot.isInventoryItem) {
                    UISlotItem targetItemSlot = targetSlot as UISlotItem;

                    // Inventory-to-equipment: the result of EquipSlot picks the sound, and a
                    // refused equip returns before the refresh.
                    if (targetItemSlot.inventorySlot == null) {
                        return;
                    }
                    else if (targetItemSlot.ownerEntity.EquipSlot(targetItemSlot.inventorySlot, item)) {
                        // Awesome place to equip sound.
                        SceneUIManager.PlaySound("place_in_slot");
                    }
                    else {
                        // Wrong equip sound here.
                        SceneUIManager.PlaySound("wrong_slot");
                        return;
                    }
                }
            }
            // Drag & drop equipment items to and from inventory.
            else if (sourceSlot.isInventoryItem) {
                // The equipment slot being dragged from; its inventorySlot is used below both as a
                // fallback destination and to unequip.
                UISlotItem sourceItemSlot = sourceSlot as UISlotItem;

                if (targetSlot.isInventory) {
                    // Cross-owner move out of an equipment slot into another inventory.
                    if (isExternalSource) {
                        UISlotInventory targetInvSlot = targetSlot as UISlotInventory;
                        bool success = false;

                        if (targetInvSlot.inventory.CanAdd(item, true)) {
                            // Success means the target inventory's Add returned a non-null result.
                            success = targetInvSlot.inventory.Add(item, true) != null;
                        }
                        else {
                            // When the target can't take the item, it is added to the source
                            // slot's own inventory instead, and the method then returns without a
                            // refresh.
                            sourceItemSlot.inventorySlot.inventory.Add(item, true);
                        }
                        if (success) {
                            // Remember: target item instance may differs from the source
                            // if user specified custom amount.
                            if (sourceItemSlot.item.quantity == sourceItemCount) {
                                sourceSlot.ownerEntity.EquipSlot(sourceItemSlot.inventorySlot, null);
                            }
                        }
                        // Item destination denied.
                        else {
                            return;
                        }
                    }
                    // Item moved inside the same inventory:
                    // remove source item from its equipped slot.
                    else {
                        // Same owner: the item is only unequipped from its slot, with no inventory
                        // add.
                        sourceSlot.ownerEntity.EquipSlot(sourceItemSlot.inventorySlot, null);
                    }
                }
                // Drag & drop equipment items from one equipment slot to other.
                else if (targetSlot.isInventoryItem) {
                    UISlotItem targetItemSlot = targetSlot as UISlotItem;

                    // Equipment-to-equipment: the target slot must accept the item type before
                    // EquipSlot is tried.
                    if (!targetItemSlot.inventorySlot.CanEquip(item)) {
                        return;
                    }
                    else if (targetItemSlot.ownerEntity.EquipSlot(targetItemSlot.inventorySlot, item)) {
                        // Awesome place to equip sound.
                        SceneUIManager.PlaySound("place_in_slot");
                    }
                    else {
                        // Wrong equip sound here.
                        SceneUIManager.PlaySound("wrong_slot");
                        return;
                    }
                }
            }
            // Reached only by paths that did not return early, so the looting sound plays only for
            // completed cross-owner moves.
            if (isExternalSource) {
                // Looting sound.
                SceneUIManager.PlaySound("looting");
            }
            // The source window is always refreshed, and the target window only when it differs,
            // so a shared window is not updated twice.
            sourceSlot.parentWindow.UpdateSlotsInfo();
            if (sourceSlot.parentWindow != targetSlot.parentWindow) {
                targetSlot.parentWindow.UpdateSlotsInfo();
            }
        }

        /// <summary>
        /// Processes standard use of entity, if it's not null.
        /// </summary>
        /// <param name="isAlternativeUse">True to use given entity in alternative way
        /// (doesn't matter for most entity controls).</param>
        public void ProcessUseEntity(BaseEntity baseEntity, bool isAlternativeUse) {
            // A null entity is ignored without finishing the use.
            if (baseEntity == null) {
                return;
            }
            // Entries are checked before the Entity cast, so any IEntry goes to SceneManager
            // whatever else it is.
            if (baseEntity is IEntry) {
                SceneManager.instance.ActivateEntry(baseEntity as IEntry);
                return;
            }
            Entity entity = baseEntity as Entity;

            if (entity == null) {
                return;
            }
            // Branches that open a panel or popup leave the use unfinished; most other branches
            // call FinishUse.
            switch (entity.type) {
                case EntityType.Structure: {
                        switch (entity.subType) {
                            case EntitySubType.None: {
                                    Player.instance.FinishUse();
                                }
                                break;
                            case EntitySubType.Lockable: {
                                    // Assumes every lockable structure is a Door. Alternative use
                                    // goes to lock handling, and normal use toggles the door.
                                    Door door = entity as Door;
                                    if (isAlternativeUse) {
                                        TryOpenLock(door);
                                    }
                                    else {
                                        // The hint appears only when Toggle reports failure and
                                        // the door is blocked, telling the player to hold the
                                        // action button.
                                        if (!door.Toggle() && door.isBlocked) {
                                            SceneUIManager.ShowMessage(Tr.T("Hold") + " \"" + Control.GetText("action") + "\" " + Tr.T("to examine"));
                                        }
                                        Player.instance.FinishUse();
                                    }
                                }
                                break;
                            default: {
                                    Player.instance.FinishUse();
                                }
                                break;
                        }
                    }
                    break;
                case EntityType.CorpseContainer: {
                        // Corpses open the Loot panel without calling FinishUse.
                        SceneUIManager.instance.OpenInteractionPanel("Loot");
                    }
                    break;
                case EntityType.Body: {
                        // Failed pickup shows a message, and the use is finished either way.
                        if (!Player.instance.PickupEntity(entity)) {
                            SceneUIManager.ShowMessage("Can't pick up this " + entity.name);
                        }
                        Player.instance.FinishUse();
                    }
                    break;
                case EntityType.Deco: {
                        Player.instance.FinishUse();
                    }
                    break;
                case EntityType.Plant: {
                        Player.instance.FinishUse();
                    }
                    break;
                case EntityType.Container: {
                        switch (entity.subType) {
                            case EntitySubType.Bed: {
                                    // Without a rest popup, resting starts directly with
                                    // RestingData(6f). With one, the popup opens and the use stays
                                    // unfinished.
                                    if (PopupRest.instance == null) {
                                        SceneManager.instance.StartResting(new RestingData(6f));
                                        Player.instance.FinishUse();
                                    }
                                    else {
                                        PopupRest.instance.Open();
                                    }
                                }
                                break;
                            case EntitySubType.HidingPlace: {
                                    Player.instance.ToEntity(entity);
                                    Player.instance.FinishUse();
                                }
                                break;
                            case EntitySubType.Lockable: {
                                    // Lockable containers go through TryOpenLock, which decides
                                    // between the Loot and Lock panels.
                                    TryOpenLock(entity as Container);
                                }
                                break;
                            case EntitySubType.Campfire: {
                                    // Alternative use opens the Campfire panel without finishing;
                                    // normal use toggles the fire.
                                    if (isAlternativeUse) {
                                        SceneUIManager.instance.OpenInteractionPanel("Campfire");
                                    }
                                    else {
                                        entity.Toggle();
                                        Player.instance.FinishUse();
                                    }
                                }
                                break;
                            case EntitySubType.Radio: {
                                    if (isAlternativeUse) {
                                        // The pickup result is not checked here, and FinishUse
                                        // runs for both uses.
                                        Player.instance.PickupEntity(entity);
                                    }
                                    else {
                                        entity.Toggle();
                                    }
                                    Player.instance.FinishUse();
                                }
                                break;
                            default: {
                                    // Alternative use picks up only when canPickup is set;
                                    // otherwise the entity is toggled with the player passed in.
                                    if (isAlternativeUse && entity.canPickup) {
                                        Player.instance.PickupEntity(entity);
                                        Player.instance.FinishUse();
                                    }
                                    else {
                                        entity.Toggle(Player.instance);
                                        Player.instance.FinishUse();
                                    }
                                }
                                break;
                        }
                    }
                    break;
                case EntityType.Vehicle: {
                        if (isAlternativeUse) {
                            // Alternative use opens the context menu for the vehicle; normal use
                            // moves the player to it.
                            SceneUIManager.instance.UseEntityContext(entity);
                        }
                        else {
                            Player.instance.ToEntity(entity);
                            Player.instance.FinishUse();
                        }
                    }
                    break;
                // Any other entity type is toggled with the player passed in.
                default: {
                        entity.Toggle(Player.instance);
                        Player.instance.FinishUse();
                    }
                    break;
            }
        }

        /// <summary>
        /// Processes the locked or broken object. Called when the player is using the door or container.
        /// </summary>
        private void TryOpenLock(ILockable lockable) {
            // Lock states checked in order: broken, unlocked, key/simple, trigger, then anything
            // else.
            if (lockable == null) {
                return;
            }
            // A broken lock shows its message and then falls through past the key and trigger
            // checks, so a door is still toggled and the use finished at the end.
            if (lockable.lockType == LockType.Broken) {
                SceneUIManager.ShowMessage("The lock is broken.");
            }
            else if (lockable.lockedType == LockedType.None || lockable.lockType == LockType.None) {
                // Unlocked: a door toggles and finishes the use, while a container opens Loot and
                // leaves it unfinished.
                if (lockable is Door) {
                    (lockable as Door).Toggle();
                    Player.instance.FinishUse();
                }
                else if (lockable is Container) {
                    SceneUIManager.instance.OpenInteractionPanel("Loot");
                }
                return;
            }
            if (lockable.lockType == LockType.Key || lockable.lockType == LockType.Simple) {
                // Key and simple locks open the Lock panel without finishing the use.
                SceneUIManager.instance.OpenInteractionPanel("Lock");
                return;
            }
            if (lockable.lockType == LockType.Trigger) {
                // Trigger locks show this message and then reach the same toggle-and-finish end as
                // other remaining lock types.
                SceneUIManager.ShowMessage("This lock can be opened remotely.");
            }
            if (lockable is Door) {
                (lockable as Door).Toggle();
            }
            Player.instance.FinishUse();
        }

        /// <summary>
        /// Leaves the game scene. Does not asks for game save.
        /// Called once user performs leave action from Pause screen.
        /// </summary>
        public bool LeaveGame() {
            // Returns whatever StartLoadMainScene reports; nothing is saved here.
            return LoadManager.instance.StartLoadMainScene();
        }

        /// <summary>
        /// Prepares the entity control hint which has separate action labels
        /// for pressing of the "action" button and long-press of it.
        /// </summary>
        public string GetActionHint(Entity entity) {
            // A null entity gives an empty hint.
            if (entity == null) {
                return string.Empty;
            }
            // The action button's display text, wrapped in quotes for use in every hint line.
            string btn = "\"" + Control.GetText("action") + "\"";

            switch (entity.type) {
                case EntityType.Vehicle: {
                        // Inside a vehicle only "Exit" is offered; outside it, pressing drives and
                        // holding opens the context menu.
                        return Player.instance.isInVehicle ? FormatActionHint(btn, "Exit", null) : FormatActionHint(btn, "Drive", "Context menu");
                    }
                case EntityType.Body: {
                        return FormatActionHint(btn, "Pick up", null);
                    }
                case EntityType.CorpseContainer: {
                        return FormatActionHint(btn, "Search", null);
                    }
                case EntityType.Container: {
                        switch (entity.subType) {
                            case EntitySubType.Bed: {
                                    return FormatActionHint(btn, "Rest", null);
                                }
                            case EntitySubType.HidingPlace: {
                                    return FormatActionHint(btn, Player.instance.isHidden ? "Unhide" : "Hide", null);
                                }
                            case EntitySubType.Lockable: {
                                    Container container = entity as Container;
                                    // The hold action "Examine" is offered only for a container
                                    // that is blocked.
                                    bool isBlocked = container != null && container.isBlocked;
                                    return FormatActionHint(btn, "Search", isBlocked ? "Examine" : null);
                                }
                            case EntitySubType.Campfire: {
                                    return FormatActionHint(btn, entity.isActivated ? "Choke fire" : "Kindle fire", "Examine");
                                }
                            case EntitySubType.Radio: {
                                    Radio radio = entity as Radio;
                                    string batteryText = string.Empty;

                                    if (radio != null) {
                                        // An uncharged radio gets a battery line, and its press
                                        // label becomes null, so only the hold line "Take"
                                        // follows.
                                        batteryText = radio.isCharged ? string.Empty : Tr.T("Replace the battery\n");
                                    }
                                    return batteryText + FormatActionHint(btn, radio.isCharged ? radio.isActivated ? "Off" : "On" : null, "Take");
                                }
                            default: {
                                    return string.Empty;
                                }
                        }
                    }
                case EntityType.Structure: {
                        switch (entity.subType) {
                            case EntitySubType.None: {
                                    return string.Empty;
                                }
                            case EntitySubType.Lockable: {
                                    Door door = entity as Door;
                                    if (door != null) {
                                        // A closing door counts as closed and an opening door as
                                        // open, so the hint always offers the opposite motion;
                                        // other statuses give no hint.
                                        if (door.status == DoorStatus.Closed || door.status == DoorStatus.Closing) {
                                            return FormatActionHint(btn, "Open", null);
                                        }
                                        if (door.status == DoorStatus.Opened || door.status == DoorStatus.Opening) {
                                            return FormatActionHint(btn, "Close", null);
                                        }
                                    }
                                    return string.Empty;
                                }
                            default: {
                                    return string.Empty;
                                }
                        }
                    }
                default: {
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// Formats the action hint. Both hint arguments can be null.
        /// </summary>
        public string FormatActionHint(string btn, string press, string hold) {
            // With no button text there is nothing to show, so empty is returned even if labels
            // are given.
            if (string.IsNullOrEmpty(btn)) {
                return string.Empty;
            }
            string hint = string.Empty;

            if (!string.IsNullOrEmpty(press)) {
                // Labels are translated through Tr.T, while the button text is used as given.
                hint = Tr.T("Press") + " " + btn + ": " + Tr.T(press);
            }
            if (!string.IsNullOrEmpty(hold)) {
                // A newline is added only when a press line exists. With both labels the result is
                // two lines; with neither, it is empty.
                if (hint != string.Empty) {
                    hint += "\n";
                }
                hint += Tr.T("Hold") + " " + btn + ": " + Tr.T(hold);
            }
            return hint;
        }

        /// <summary>
        /// Static instanced copy of the current scene UI handler. Read-only.
        /// </summary>
        public static SceneUIHandler instance {
            // Returns the handler stored by the first Awake, or null before any has run.
            get {
                return s_instance;
            }
        }
    }
}
