namespace alrato {
	using UnityEngine;

	/// <summary>
	/// A vehicle: the player gets in; it keeps him warm.
	/// </summary>
	public class VehicleData : EntityData {
		public VehicleData(VehicleInfo info) : base(info) {
		}

		public override bool canHide { get { return true; } }

		public float temperatureBonus { get { return vehicleInfo == null ? 0.0f : vehicleInfo.temperatureBonus; } }
		public VehicleInfo vehicleInfo { get { return entityInfo as VehicleInfo; } }
		public Vehicle vehicle { get { return entity as Vehicle; } }
	}
}
