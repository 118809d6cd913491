/*
 * Vehicle whose subType is fixed at 1.
 */
using UnityEngine;


namespace alrato
{
	[AddComponentMenu("CyroZo/Vehicle/GazM20")]
	public class Gaz : Vehicle
	{
		#region Overrides
		public override int subType
		{
			get
			{
				return 1;
			}
		}
		#endregion
	}
}
