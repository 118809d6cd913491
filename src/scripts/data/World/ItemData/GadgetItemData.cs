namespace alrato {
	using UnityEngine;

	public class GadgetItemData : ItemData {
		public GadgetItemData(GadgetItemInfo info) : base(info) {
		}

		public GadgetItemInfo gadgetInfo { get { return entityInfo as GadgetItemInfo; } }
		public int gadgetType { get { return gadgetInfo == null ? 0 : gadgetInfo.gadgetType; } }
	}

	/// <summary>
	/// A flashlight: switched on or off; its energy runs down while it shines.
	/// </summary>
	public class FlashlightItemData : GadgetItemData {
		protected bool m_pActivated = false;

		public FlashlightItemData(FlashlightItemInfo info) : base(info) {
		}

		public override Value Serialize() {
			ValueDictionary dict = base.Serialize().ToDictionary();
			dict["activated"] = m_pActivated;
			return dict;
		}

		public override bool Deserialize(Value value) {
			if (!base.Deserialize(value))
				return false;

			m_pActivated = value.ToDictionary().GetValue<bool>("activated", m_pActivated);
			return true;
		}

		public FlashlightItemInfo flashlightInfo { get { return entityInfo as FlashlightItemInfo; } }

		public bool activated {
			get { return m_pActivated; }
			set { m_pActivated = value; }
		}

		// logic seconds one energy unit lasts while the light is on
		public float energyConsumptionTime { get { return flashlightInfo == null ? 0.0f : flashlightInfo.energyConsumptionTime; } }
	}
}
