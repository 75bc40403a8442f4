// Stand-in for UnityEngine.WWW (Unity 4.x), only its URL escaping: letters, digits and "-_.*()~"
// stay, a space becomes '+', every other byte of the text (UTF-8 by default) becomes %XX.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		public void Dispose() { }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s == "") return "";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.*()~".IndexOf(c) >= 0) sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }

		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			List<byte> bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '+') bytes.Add((byte)' ');
				else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
				{
					bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 2;
				}
				else if (char.IsHighSurrogate(c) && i + 1 < s.Length)
				{
					bytes.AddRange(e.GetBytes(s.Substring(i, 2)));
					i++;
				}
				else bytes.AddRange(e.GetBytes(c.ToString()));
			}
			return e.GetString(bytes.ToArray());
		}
	}
}
