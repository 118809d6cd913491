namespace alrato {
	using UnityEngine;

	/// <summary>
	/// A resting place (bed): the player sleeps on it.
	/// </summary>
	public class RestingPlaceData : PropsData {
		public RestingPlaceData(RestingPlaceInfo info) : base(info) {
		}

		public RestingPlaceInfo restingPlaceInfo { get { return entityInfo as RestingPlaceInfo; } }
	}
}
