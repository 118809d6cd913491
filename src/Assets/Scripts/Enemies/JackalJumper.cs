using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The jackal jumper enemy: the common enemy behaviour with its own data (JackalJumperData).
	/// </summary>
	[AddComponentMenu("CyroZo/Enemies/Jackal Jumper")]
	public class JackalJumper : Enemy
	{
		public override int subType { get { return BaseEntity.JackalJumper; } }

		public JackalJumperData jackalJumperData { get { return entityData as JackalJumperData; } }
	}
}
