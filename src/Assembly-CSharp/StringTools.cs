using System;
using System.Collections.Generic;
using System.Text;

namespace alrato
{
	/// <summary>
	/// Text helpers for the game's formatting tags (Consts.TAG_*), used in hints and manual texts.
	/// </summary>
	public static class StringTools
	{
		/// <summary>
		/// Replaces the formatting tags of the text: a control tag by the name of the key bound to the action, a string tag by
		/// the game string, a hint tag by the hint's caption, a wre tag by its content; a texture tag is taken out and listed
		/// with its resource path and its position in the returned text.
		/// </summary>
		public static string ReplaceTags(string text, out List<Pair<string, int>> textures)
		{
			// The list is always created, even for empty text.
			textures = new List<Pair<string, int>>();

			if (string.IsNullOrEmpty(text))
				return string.Empty;

			StringBuilder result = new StringBuilder();
			int cursor = 0;

			while (cursor < text.Length)
			{
				// Only "<fs_" can begin a tag. The search is ordinal.
				int start = text.IndexOf("<fs_", cursor, StringComparison.Ordinal);
				if (start < 0)
				{
					result.Append(text, cursor, text.Length - cursor);
					break;
				}

				result.Append(text, cursor, start - cursor);

				string open, close;
				// For an unknown "<fs_" prefix, only '<' is emitted. Scanning resumes after it, so
				// the rest comes out as plain text.
				if (!FindTag(text, start, out open, out close))
				{
					result.Append('<');
					cursor = start + 1;
					continue;
				}

				int contentStart = start + open.Length;
				int end = text.IndexOf(close, contentStart, StringComparison.Ordinal);
				// With no closing tag, the opening tag is copied as is and its content is scanned
				// again.
				if (end < 0)
				{
					result.Append(text, start, open.Length);
					cursor = contentStart;
					continue;
				}

				string content = text.Substring(contentStart, end - contentStart).Trim();

				if (open == Consts.TAG_TEX_S)
				{
					// The texture adds no text. Its recorded position is the index in the returned
					// text where it stands.
					textures.Add(new Pair<string, int>(content, result.Length));
				}
				else if (open == Consts.TAG_CONTROL_S)
				{
					string key = Control.GetText(content);
					// If no key name is found, the action name itself is shown.
					result.Append(string.IsNullOrEmpty(key) ? content : key);
				}
				else if (open == Consts.TAG_STRING_S)
				{
					string s = InfoManager.instance != null ? InfoManager.GetString(content) : null;
					result.Append(string.IsNullOrEmpty(s) ? content : s);
				}
				else if (open == Consts.TAG_HINT_S)
				{
					// A hint's caption is looked up as content plus "_NAME", so "DOOR" reads
					// "DOOR_NAME".
					string s = InfoManager.instance != null ? InfoManager.GetHint(content + "_NAME") : null;
					result.Append(string.IsNullOrEmpty(s) ? content : s);
				}
				else
				{
					// A wre tag, the only other tag FindTag returns, keeps its trimmed content.
					result.Append(content);
				}

				cursor = end + close.Length;
			}

			return result.ToString();
		}

		private static bool FindTag(string text, int start, out string open, out string close)
		{
			string[,] tags = new string[,]
			{
				{ Consts.TAG_TEX_S, Consts.TAG_TEX_E },
				{ Consts.TAG_CONTROL_S, Consts.TAG_CONTROL_E },
				{ Consts.TAG_STRING_S, Consts.TAG_STRING_E },
				{ Consts.TAG_HINT_S, Consts.TAG_HINT_E },
				{ Consts.TAG_WRE_S, Consts.TAG_WRE_E }
			};

			for (int i = 0; i < tags.GetLength(0); ++i)
			{
				// Tags are tried in table order and the first match wins. A tag that begins with
				// another tag must come before it.
				if (string.CompareOrdinal(text, start, tags[i, 0], 0, tags[i, 0].Length) == 0)
				{
					open = tags[i, 0];
					close = tags[i, 1];
					return true;
				}
			}

			open = close = null;
			return false;
		}
	}
}
