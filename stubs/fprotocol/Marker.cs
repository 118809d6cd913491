// Stand-in for the fprotocol namespace, which the game only names in a using directive: this marker makes the namespace exist.
namespace fprotocol
{
	internal static class Marker
	{
	}
}
