/*
 * Prop for a hidden place. It highlights with the hidden-place constant, always reports it can be
 * highlighted and used, and exposes its entity data cast to HiddenPlaceData, which is null when
 * the data is another type.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// 隐藏地点。
	/// </summary>
	[AddComponentMenu("CyroZo/Props/Hidden Place")]
	public class HiddenPlace : Props
	{
		#region Extends virtual functions from Props class members.
		public override void Highlight ()
		{
			base.Highlight (Consts.HC_HIDDEN_PLACE);
		}
		#endregion

		#region Extends virtual functions from Props class members.
		public override int subType
		{
			get { return global::alrato.SubType.Props.HiddenPlace; }
		}

		public override bool canHighlight
		{
			get { return true; }
		}

		public override bool canUse
		{
			get { return true; }
		}
		#endregion

		#region Defined only in HiddenPlace class members.
		public HiddenPlaceData hiddenPlaceData
		{
			get { return entityData as HiddenPlaceData; }
		}
		#endregion
	}
}
