/*
 * Abstract base for props. It reports the props type, highlights with the props constant and is
 * always highlightable and usable. It casts its base entity data to PropsData, which is null for
 * other data types. Subclasses override these defaults where needed.
 */
using UnityEngine;

namespace alrato
{
	/// <summary>
	/// 道具基类。
	/// </summary>
	public abstract class Props : Entity
	{
		#region Extends virtual functions from Entity class members.
		public override void Highlight ()
		{
			base.Highlight (Consts.HC_PROPS);
		}
		#endregion

		#region Extends from Entity class members.
		public override int type
		{
			get { return global::alrato.Type.Props; }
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

		#region Defined only in Props class members.
		public PropsData propsData
		{
			get { return baseEntityData as PropsData; }
		}
		#endregion
	}
}
