/*
 * Item data kinds with no behaviour beyond the base item data.
 */
namespace alrato {
	using UnityEngine;

	public class MiscItemData : ItemData {
		public MiscItemData(MiscItemInfo info) : base(info) {
		}
	}

	public class UniqueItemData : ItemData {
		public UniqueItemData(UniqueItemInfo info) : base(info) {
		}
	}
}
