/*
 * Serializable name and value pair for a console alias, set by its constructor.
 */
using UnityEngine;

namespace alrato
{
	[System.Serializable]
	public class ConsoleAlias
	{
		public string aliasName = string.Empty;
		public string aliasValue = string.Empty;

		public ConsoleAlias( string name, string value )
		{
			aliasName = name;
			aliasValue = value;
		}
	}
}
