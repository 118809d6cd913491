namespace alrato {
	using System.Collections.Generic;

	/// <summary>
	/// The items of an inventory that its filter shows.
	/// </summary>
	public class InventoryList : List<InventoryItem> {
		public InventoryList() : base() {
		}

		public InventoryList(IEnumerable<InventoryItem> items) : base(items) {
		}
	}
}
