namespace alrato {
	using UnityEngine;

	/// <summary>
	/// A hiding place: the player can get into it.
	/// </summary>
	public class HiddenPlaceData : PropsData {
		public HiddenPlaceData(HiddenPlaceInfo info) : base(info) {
		}

		public override bool canHide { get { return true; } }

		public HiddenPlaceInfo hiddenPlaceInfo { get { return entityInfo as HiddenPlaceInfo; } }
	}
}
