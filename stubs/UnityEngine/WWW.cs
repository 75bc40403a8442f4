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
	}
}
