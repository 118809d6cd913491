// Stand-in for UnityEngine.TextAsset: a text or binary file of the Resources folder (.json, .txt, .bytes, …).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private byte[] m_bytes;
		private string m_text;

		public TextAsset() { m_bytes = new byte[0]; m_text = ""; }

		public TextAsset(string text)
		{
			m_text = text ?? "";
			m_bytes = Encoding.UTF8.GetBytes(m_text);
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes ?? new byte[0];
		}

		public string text
		{
			get
			{
				if (m_text == null)
				{
					int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
					m_text = Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
				}
				return m_text;
			}
		}

		public byte[] bytes { get { return m_bytes; } }

		public override string ToString() { return text; }
	}
}
