/*
 * Prop for a resting place. It highlights with the resting-place constant, always reports it can
 * be highlighted and used, and exposes its entity data cast to RestingPlaceData, which is null
 * when the data is another type.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// 休息地点。
	/// </summary>
	[AddComponentMenu("CyroZo/Props/Resting Place")]
	public class RestingPlace : Props
	{
		#region Extends virtual functions from Props class members.
		public override void Highlight ()
		{
			base.Highlight (Consts.HC_RESTING_PLACE);
		}
		#endregion

		#region Extends virtual functions from Props class members.
		public override int subType
		{
			get { return global::alrato.SubType.Props.RestingPlace; }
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

		#region Defined only in RestingPlace class members.
		public RestingPlaceData restingPlaceData
		{
			get { return entityData as RestingPlaceData; }
		}
		#endregion
	}
}
