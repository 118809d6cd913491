// Stand-in for UnityEngine.PhysicMaterial and PhysicMaterialCombine: friction and bounciness kept for the physics stand-in.
namespace UnityEngine
{
	public enum PhysicMaterialCombine
	{
		Average = 0,
		Maximum = 3
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction { get; set; } = 0.6f;
		public float staticFriction { get; set; } = 0.6f;
		public float bounciness { get; set; }
		public PhysicMaterialCombine frictionCombine { get; set; }
		public PhysicMaterialCombine bounceCombine { get; set; }

		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}
}
