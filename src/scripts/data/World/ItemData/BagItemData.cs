namespace alrato {
	using UnityEngine;

	public class BagItemData : ItemData {
		public BagItemData(BagItemInfo info) : base(info) {
		}

		public BagItemInfo bagInfo { get { return entityInfo as BagItemInfo; } }

		// grams the bag lets its owner carry more
		public override int carriedWeight { get { return bagInfo == null ? 0 : bagInfo.carriedWeight; } }
	}
}
