using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The piercer enemy: the common enemy behaviour with its own data (PiercerData).
	/// </summary>
	[AddComponentMenu("CyroZo/Enemies/Piercer")]
	public class Piercer : Enemy
	{
		public override int subType { get { return BaseEntity.Peircer; } }

		public PiercerData piercerData { get { return entityData as PiercerData; } }
	}
}
