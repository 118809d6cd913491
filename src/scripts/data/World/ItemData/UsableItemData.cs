namespace alrato {
	using UnityEngine;

	/// <summary>
	/// A consumable: what using it changes in its user, or (UsageType.OnTarget) the entity it is set up as.
	/// </summary>
	public class UsableItemData : ItemData {
		public UsableItemData(UsableItemInfo info) : base(info) {
		}

		public UsableItemInfo usableInfo { get { return entityInfo as UsableItemInfo; } }
		public int usableType { get { return usableInfo == null ? 0 : usableInfo.usableType; } }
		public UsageType usageType { get { return usableInfo == null ? UsageType.OnSelf : usableInfo.usageType; } }

		public float health { get { return usableInfo == null ? 0.0f : usableInfo.health; } }
		public float bleeding { get { return usableInfo == null ? 0.0f : usableInfo.bleeding; } }
		public float temperature { get { return usableInfo == null ? 0.0f : usableInfo.temperature; } }
		public float burns { get { return usableInfo == null ? 0.0f : usableInfo.burns; } }
		public float fractures { get { return usableInfo == null ? 0.0f : usableInfo.fractures; } }
		public float hunger { get { return usableInfo == null ? 0.0f : usableInfo.hunger; } }
		public float dehydration { get { return usableInfo == null ? 0.0f : usableInfo.dehydration; } }
		public float fatigue { get { return usableInfo == null ? 0.0f : usableInfo.fatigue; } }

		public override bool isUsable { get { return true; } }
	}

	public class SuppliesItemData : UsableItemData {
		public SuppliesItemData(SuppliesItemInfo info) : base(info) {
		}
	}

	public class MedItemData : UsableItemData {
		public MedItemData(MedItemInfo info) : base(info) {
		}
	}

	/// <summary>
	/// A campfire kit: set up as a campfire.
	/// </summary>
	public class CampfireItemData : UsableItemData {
		public CampfireItemData(CampfireItemInfo info) : base(info) {
		}
	}

	/// <summary>
	/// A radio: set up as a playing radio that keeps the battery's energy (and gives it back when picked up).
	/// </summary>
	public class RadioItemData : UsableItemData {
		public RadioItemData(RadioItemInfo info) : base(info) {
		}

		public override BaseEntityData CreateOnUseData() {
			BaseEntityData data = base.CreateOnUseData();
			RadioData radio = data as RadioData;
			if (radio != null)
				radio.Recharge(energyResource);

			return data;
		}
	}
}
