/*
 * Player type that only reports its own subtype; the rest comes from Player.
 */
using UnityEngine;

namespace alrato
{
	[AddComponentMenu("CyroZo/Player/StasMosin")]
	public class StasMosin : Player
	{
		protected override void Awake()
		{
			base.Awake();
		}

		public override int subType { get{ return (int)PlayerType.StasMosin; } }
	}
}
