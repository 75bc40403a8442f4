// Stand-in for UnityEngine.PlayerPrefs (Unity 4.x): an int/float/string store kept in memory and
// written by Save() to PlayerPrefs.json under Application.persistentDataPath, as
// { "key": ["i"|"f"|"s", value], ... }. Reading a key as another type gives the default.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static readonly object s_Lock = new object();
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		// Forgets what is held in memory; the next access reads the file again.
		internal static void Drop()
		{
			lock (s_Lock) s_Values = null;
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null) s_Values = ReadFile();
				return s_Values;
			}
		}

		static Dictionary<string, object> ReadFile()
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path)) return values;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					{
						string kind = p.Value[0].GetString();
						JsonElement v = p.Value[1];
						if (kind == "i") values[p.Name] = v.GetInt32();
						else if (kind == "f") values[p.Name] = v.GetSingle();
						else values[p.Name] = v.GetString();
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message);
			}
			return values;
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				string path = FilePath;
				using (MemoryStream stream = new MemoryStream())
				{
					using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
					{
						w.WriteStartObject();
						foreach (KeyValuePair<string, object> kv in Values)
						{
							w.WriteStartArray(kv.Key);
							if (kv.Value is int) { w.WriteStringValue("i"); w.WriteNumberValue((int)kv.Value); }
							else if (kv.Value is float) { w.WriteStringValue("f"); w.WriteNumberValue((float)kv.Value); }
							else { w.WriteStringValue("s"); w.WriteStringValue((string)kv.Value); }
							w.WriteEndArray();
						}
						w.WriteEndObject();
					}
					string tmp = path + ".tmp";
					File.WriteAllBytes(tmp, stream.ToArray());
					File.Move(tmp, path, true);
				}
			}
		}

		static void Set(string key, object value)
		{
			lock (s_Lock) Values[key] = value;
		}

		static object Get(string key)
		{
			lock (s_Lock)
			{
				object value;
				return Values.TryGetValue(key, out value) ? value : null;
			}
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v = Get(key); return v is int ? (int)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v = Get(key); return v is string ? (string)v : defaultValue; }

		public static bool HasKey(string key) { return Get(key) != null; }

		public static void DeleteKey(string key)
		{
			lock (s_Lock) Values.Remove(key);
		}
	}
}
