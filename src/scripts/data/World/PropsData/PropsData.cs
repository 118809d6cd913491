namespace alrato {
	using UnityEngine;

	/// <summary>
	/// The data of a props entity (container, campfire, bed, hiding place, radio).
	/// </summary>
	public class PropsData : EntityData {
		public PropsData(PropsInfo info) : base(info) {
		}

		public PropsInfo propsInfo { get { return entityInfo as PropsInfo; } }
		public Props props { get { return entity as Props; } }
	}
}
