using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Слот с предметом. Контроллирует его состояние, вид и возможность его взять
	/// </summary>
	public class UISlotItem : UISlot
	{
		[SerializeField] private	UIDragableItem	m_pItem;

		/// <summary>
		/// Ссылка на слот инвентаря, в котором лежит предмет
		/// </summary>
		private InventorySlot	m_pSlot;

		protected override void Awake()
		{
			base.Awake();
			if(m_pItem == null)
			{
				Debug.LogError("Item slot has no assigned UIDragableItem!\n" + Tools.GetFullName(transform));
				return;
			}
			// Gives the draggable item a link back to this slot.
			m_pItem.slot = this;
		}

		public override string ToString ()
		{
			return "SlotItem with " + (m_pItem == null || m_pItem.item == null ? "null" : m_pItem.item.info.name);
		}

		public override void UpdateSlot()
		{
			// A null inventory slot clears the shown item.
			item = m_pSlot == null ? null : m_pSlot.inventoryItem;
		}

		/// <summary>
		/// Свойство слота инвентаря, в котом лежит предмет и вся шняга.
		/// </summary>
		/// <value>The inventory slot.</value>
		public InventorySlot inventorySlot
		{
			get {return m_pSlot;}
			// UpdateSlot runs even if the same slot is assigned, so reassigning a slot refreshes
			// it.
			set {if(m_pSlot != value) m_pSlot = value; UpdateSlot();}
		}

		public InventoryItem item
		{
			get {return m_pItem == null ? null : m_pItem.item;}
			// Without an assigned UIDragableItem, setting is ignored and the getter returns null.
			set {if(m_pItem != null) m_pItem.item = value;}
		}
	}
}
