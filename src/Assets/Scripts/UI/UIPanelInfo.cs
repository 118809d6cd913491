/*
 * Shows the player's condition bars, equipment slots and translated captions. While the panel's
 * object is active, a coroutine calls UpdateInfo and then waits 0.25 seconds through
 * Coroutine.WaitForRealSeconds before the next pass. UpdateSlotsInfo binds the slot widgets to the
 * inventory slots of the entity the panel shows, and UpdateLang sets each caption through Tr.T.
 * Every inspector reference is null-checked where it is used, so unassigned widgets are skipped;
 * Awake only warns about missing bars.
 */
using System.Collections;

using UnityEngine;

namespace alrato
{
    public class UIPanelInfo : UILUCHPanel
    {
        #region Inspector fields

        [SerializeField]
        private UIStatusBar m_pBarHealth;

        [SerializeField]
        private UIStatusBar m_pBarHunger;

        [SerializeField]
        private UIStatusBar m_pBarDehydration;

        [SerializeField]
        private UIStatusBar m_pBarTemperature;

        [SerializeField]
        private UIStatusBar m_pBarFatigue;

        [SerializeField]
        private UIStatusBar m_pBarBleeding;

        [SerializeField]
        private UIStatusBar m_pBarBurns;

        [SerializeField]
        private UIStatusBar m_pBarFractures;

        [SerializeField]
        private UILabel m_pLabelHead;

        [SerializeField]
        private UILabel m_pLabelBody;

        [SerializeField]
        private UILabel m_pLabelPrimary;

        [SerializeField]
        private UILabel m_pLabelSecondary;

        [SerializeField]
        private UILabel m_pLabelGadgets;

        [SerializeField]
        private UILabel m_pLabelItems;

        [SerializeField]
        private UISlotItem m_pSlotHead;

        [SerializeField]
        private UISlotItem m_pSlotBody;

        [SerializeField]
        private UISlotItem m_pSlotWeaponPrimary;

        [SerializeField]
        private UISlotItem m_pSlotWeaponSecondary;

        [SerializeField]
        private UISlotItem m_pSlotGadget1;

        [SerializeField]
        private UISlotItem m_pSlotGadget2;

        [SerializeField]
        private UISlotItem m_pSlotGadget3;

        [SerializeField]
        private UISlotItem m_pSlotItem1;

        [SerializeField]
        private UISlotItem m_pSlotItem2;

        #endregion

        #region MonoBehaviour functions

        /// <summary>
        /// Missing bars only produce warnings; labels and slots are not checked here but are
        /// null-checked wherever they are used.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (m_pBarHealth == null)
                Debug.LogWarning("Health bar is not assigned in UIPanelInfo: " + transform.GetFullName());

            if (m_pBarHunger == null)
                Debug.LogWarning("Hunger bar is not assigned in UIPanelInfo: " + transform.GetFullName());

            if (m_pBarDehydration == null)
                Debug.LogWarning("Dehydration bar is not assigned in UIPanelInfo: " + transform.GetFullName());

            if (m_pBarTemperature == null)
                Debug.LogWarning("Temperature bar is not assigned in UIPanelInfo: " + transform.GetFullName());

            if (m_pBarFatigue == null)
                Debug.LogWarning("Fatigue bar is not assigned in UIPanelInfo: " + transform.GetFullName());

            if (m_pBarBleeding == null)
                Debug.LogWarning("Bleeding bar is not assigned in UIPanelInfo: " + transform.GetFullName());

            if (m_pBarBurns == null)
                Debug.LogWarning("Burns bar is not assigned in UIPanelInfo: " + transform.GetFullName());

            if (m_pBarFractures == null)
                Debug.LogWarning("Fracture bar is not assigned in UIPanelInfo: " + transform.GetFullName());
        }

        public override void Open(Entity e)
        {
            base.Open(e);
        }

        /// <summary>
        /// Started by name so OnDisable can stop it with the same string; Unity's string form of
        /// StopCoroutine only stops coroutines started that way.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine("UpdateInfoCoroutine");
        }

        private void OnDisable()
        {
            StopCoroutine("UpdateInfoCoroutine");
        }

        #endregion

        #region Class functions

        /// <summary>
        /// Reads Player.instance rather than the opened entity, so the bars show that player
        /// regardless of what was opened; returns when there is no player.
        /// </summary>
        private void UpdateInfo()
        {
            if (Player.instance == null)
                return;

            Player player = Player.instance;

            // Update status bars values
            if (m_pBarHealth != null)
            {
                // Health is given as a fraction: maxValue gets the maximum truncated to int and
                // currentValue the ratio, so 75 of 100 health gives a maximum of 100 and a value
                // of 0.75.
                m_pBarHealth.maxValue = (int)player.maxHealth;
                m_pBarHealth.currentValue = player.health / player.maxHealth;
            }

            // The remaining bars receive the player data values unchanged, with no scaling.
            if (m_pBarHunger != null)
                m_pBarHunger.currentValue = player.playerData.hunger;

            if (m_pBarDehydration != null)
                m_pBarDehydration.currentValue = player.playerData.dehydration;

            if (m_pBarTemperature != null)
                m_pBarTemperature.currentValue = player.playerData.temperature;

            if (m_pBarFatigue != null)
                m_pBarFatigue.currentValue = player.playerData.fatigue;

            if (m_pBarBleeding != null)
                m_pBarBleeding.currentValue = player.playerData.bleeding;

            if (m_pBarBurns != null)
                m_pBarBurns.currentValue = player.playerData.burns;

            if (m_pBarFractures != null)
                m_pBarFractures.currentValue = player.playerData.fractures;
        }

        /// <summary>
        /// Binds each slot widget to the matching slot of slotsEntity when it is a Player; for any
        /// other entity, or none, every widget gets a null slot.
        /// </summary>
        public override void UpdateSlotsInfo()
        {
            Player player = slotsEntity as Player;

            if (m_pSlotHead != null)
                m_pSlotHead.inventorySlot = (player == null) ? null : player.armorHeadSlot;

            if (m_pSlotBody != null)
                m_pSlotBody.inventorySlot = (player == null) ? null : player.armorBodySlot;

            if (m_pSlotWeaponPrimary != null)
                m_pSlotWeaponPrimary.inventorySlot = (player == null) ? null : player.weapon1Slot;

            if (m_pSlotWeaponSecondary != null)
                m_pSlotWeaponSecondary.inventorySlot = (player == null) ? null : player.weapon2Slot;

            if (m_pSlotGadget1 != null)
                m_pSlotGadget1.inventorySlot = (player == null) ? null : player.gadget1Slot;

            if (m_pSlotGadget2 != null)
                m_pSlotGadget2.inventorySlot = (player == null) ? null : player.gadget2Slot;

            if (m_pSlotGadget3 != null)
                m_pSlotGadget3.inventorySlot = (player == null) ? null : player.gadget3Slot;

            if (m_pSlotItem1 != null)
                m_pSlotItem1.inventorySlot = (player == null) ? null : player.item1Slot;

            if (m_pSlotItem2 != null)
                m_pSlotItem2.inventorySlot = (player == null) ? null : player.item2Slot;
        }

        /// <summary>
        /// Each caption is rebuilt from its key through Tr.T on every call, so calling this again
        /// relabels the whole panel.
        /// </summary>
        public override void UpdateLang()
        {
            if (m_pBarHealth != null)
                m_pBarHealth.labelText = Tr.T("Health");

            if (m_pBarHunger != null)
                m_pBarHunger.labelText = Tr.T("Hunger");

            if (m_pBarDehydration != null)
                m_pBarDehydration.labelText = Tr.T("Dehydration");

            if (m_pBarTemperature != null)
                m_pBarTemperature.labelText = Tr.T("Temperature");

            if (m_pBarFatigue != null)
                m_pBarFatigue.labelText = Tr.T("Fatigue");

            if (m_pBarBleeding != null)
                m_pBarBleeding.labelText = Tr.T("Bleeding");

            if (m_pBarBurns != null)
                m_pBarBurns.labelText = Tr.T("Burns");

            if (m_pBarFractures != null)
                m_pBarFractures.labelText = Tr.T("Fractures");

            if (m_pLabelHead != null)
                m_pLabelHead.text = Tr.T("Head");

            if (m_pLabelBody != null)
                m_pLabelBody.text = Tr.T("Body");

            if (m_pLabelPrimary != null)
                m_pLabelPrimary.text = Tr.T("Primary");

            if (m_pLabelSecondary != null)
                m_pLabelSecondary.text = Tr.T("Secondary");

            if (m_pLabelGadgets != null)
                m_pLabelGadgets.text = Tr.T("Gadgets");

            if (m_pLabelItems != null)
                m_pLabelItems.text = Tr.T("Items");
        }

        /// <summary>
        /// The loop ends once the object is inactive, and OnDisable also stops it; each pass
        /// updates and then yields to the nested wait coroutine, so updates are spaced at least
        /// 0.25 seconds apart.
        /// </summary>
        private IEnumerator UpdateInfoCoroutine()
        {
            while (gameObject.activeSelf)
            {
                UpdateInfo();

                yield return StartCoroutine(Coroutine.WaitForRealSeconds(0.25f));
            }
        }

        #endregion

        #region Propeties

        /// <summary>
        /// These overrides place the panel on the right as a one-sided panel named Info.
        /// </summary>
        public override PanelSide side { get { return PanelSide.Right; } }

        public override bool oneSidePanel { get { return true; } }

        public override string panelName { get { return "Info"; } }

        #endregion
    }
}
