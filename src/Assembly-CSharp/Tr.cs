/*
 * Returns the text unchanged, ignoring context and format arguments; Load always reports false.
 */
namespace alrato
{
	public sealed class Tr : Singleton<Tr>
	{
		// Public methods
		public static bool Load()
		{
			return false;
		}
		
		public static string T(string context, string text, params object[] args)
		{
			return text;
		}

		public static string T(string text, params object[] args)
		{
			return text;
		}
	}
}
