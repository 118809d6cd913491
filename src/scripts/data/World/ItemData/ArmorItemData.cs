/*
 * Armor data that reads defence, warmth and head or body type from its armor info, with zero and
 * body when the info is missing.
 */
namespace alrato {
	using UnityEngine;

	/// <summary>
	/// Armour: defence and warmth; "armor_type" in its info: 0 head, 1 body.
	/// </summary>
	public class ArmorItemData : ItemData {
		public const int HEAD = 0;
		public const int BODY = 1;

		public ArmorItemData(ArmorItemInfo info) : base(info) {
		}

		public ArmorItemInfo armorInfo { get { return entityInfo as ArmorItemInfo; } }
		public float defence { get { return armorInfo == null ? 0.0f : armorInfo.defence; } }
		public float temperatureBonus { get { return armorInfo == null ? 0.0f : armorInfo.temperatureBonus; } }
		/// <summary>
		/// A missing "armor_type" key also counts as body.
		/// </summary>
		public int armorType { get { return armorInfo == null ? BODY : armorInfo.GetValue<int>("armor_type", BODY); } }
	}
}
