/*
 * Shows the inventory of the entity set through the base class in a single inventory slot widget,
 * passing null when none is set, and fills the caption and exit labels with translated text.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Отображает инвентарь Player'а.
	/// </summary>
	public class UIIPPlayerInventory : UIEntityWindow
	{
		[SerializeField] private	UILabel			m_pCaptionLabel;
		[SerializeField] private	UILabel			m_pExitLabel;
		[SerializeField] private	UISlotInventory	m_pInventorySlot;

		public override void UpdateSlotsInfo()
		{
			if(m_pInventorySlot != null)
				m_pInventorySlot.inventory = slotsEntity == null ? null : slotsEntity.inventory;
		}

		public override void UpdateLang()
		{
			if(m_pCaptionLabel != null)
				m_pCaptionLabel.text = Tr.T("Inventory");
			if(m_pExitLabel != null)
				m_pExitLabel.text = Tr.T("Exit");
		}
	}
}
