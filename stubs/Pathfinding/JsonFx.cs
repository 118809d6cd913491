// Stand-in for the JsonFx serializer bundled in the A* Pathfinding Project (namespace Pathfinding.Serialization.JsonFx):
// the attributes that mark the members a graph writes into its settings.
using System;

namespace Pathfinding.Serialization.JsonFx
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
	public class JsonOptInAttribute : Attribute
	{
	}
}
