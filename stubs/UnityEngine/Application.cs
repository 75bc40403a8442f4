// Stand-in for Unity 4.x's application services: Application (levels, platform, paths, Quit,
// OpenURL), Time (advanced by Engine.Frame), Debug (to the console), Resources and AssetBundle
// (there are no assets here), TextAsset, Screen, SystemInfo and Input (no touches, no keys).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public sealed class Application
	{
		public static string loadedLevelName { get { return Engine.s_LoadedLevelName; } }

		// The level is loaded at the end of the current frame (see Engine).
		public static void LoadLevel(string name) { Engine.RequestLevel(name, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestLevel(levelName, true); }

		public static RuntimePlatform platform
		{
			get
			{
				if (Engine.Platform.HasValue) return Engine.Platform.Value;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static void Quit() { Engine.s_QuitRequested = true; }

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static string persistentDataPath
		{
			get
			{
				string path = Engine.PersistentDataPathOverride;
				if (string.IsNullOrEmpty(path)) path = Environment.GetEnvironmentVariable("ZENRILIN_DATA");
				if (string.IsNullOrEmpty(path))
				{
					string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					path = string.IsNullOrEmpty(home) ? Path.Combine(Path.GetTempPath(), "zenrilin") : Path.Combine(home, ".zenrilin");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(Path.GetTempPath(), "zenrilin-cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static ThreadPriority backgroundLoadingPriority { get; set; }
	}

	public sealed class Time
	{
		static float s_Time, s_DeltaTime, s_RealTime;
		static int s_FrameCount;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return s_RealTime; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void Advance(float dt)
		{
			s_FrameCount++;
			s_DeltaTime = dt;
			s_Time += s_DeltaTime;
			s_RealTime += dt;
		}

		internal static void ResetClock()
		{
			s_Time = s_DeltaTime = s_RealTime = 0f;
			s_FrameCount = 0;
		}
	}

	public sealed class Debug
	{
		public static void Log(object message) { Write("[Log] ", message); }
		public static void LogWarning(object message) { Write("[Warning] ", message); }
		public static void LogWarning(object message, Object context) { Write("[Warning] ", message); }
		public static void LogError(object message) { Write("[Error] ", message); }
		public static void LogException(Exception exception) { Write("[Exception] ", exception); }
		public static void LogException(Exception exception, Object context) { Write("[Exception] ", exception); }

		static void Write(string prefix, object message)
		{
			Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}

	// There are no built-in assets: every Load answers null.
	public sealed class Resources
	{
		public static Object Load(string path) { return Placeholder(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance) { return Placeholder(path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return Placeholder(path, typeof(T)) as T; }

		/// <summary>There are no prefabs or sounds here: an asset the host registered as a blank
		/// placeholder (Engine.Assets), else a blank texture where a texture is asked for (the art
		/// is missing), else nothing.</summary>
		internal static Object Placeholder(string name, Type type)
		{
			Object asset;
			if (Engine.Assets.TryGetValue(name, out asset) && type.IsInstanceOfType(asset)) return asset;
			if (type != typeof(Texture2D)) return null;
			Texture2D texture = new Texture2D(128, 128, TextureFormat.ARGB32, false);
			texture.name = name;
			return texture;
		}
		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_Progress = 1f;
			op.m_IsDone = true;
			return op;
		}
	}

	// A bundle file cannot be read here: CreateFromFile gives a bundle for an existing file (null
	// otherwise), and that bundle holds only blank placeholder textures.
	public sealed class AssetBundle : Object
	{
		public static AssetBundle CreateFromFile(string path)
		{
			if (path == null || !File.Exists(path)) return null;
			AssetBundle bundle = new AssetBundle();
			bundle.name = Path.GetFileName(path);
			return bundle;
		}

		public Object Load(string name) { return null; }
		public Object Load(string name, Type type) { return Resources.Placeholder(name, type); }
		public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes = new byte[0];

		public byte[] bytes { get { return m_Bytes; } }
	}

	public sealed class Screen
	{
		static int s_Width = 1136, s_Height = 640;
		static ScreenOrientation s_Orientation = ScreenOrientation.LandscapeLeft;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }

		public static ScreenOrientation orientation
		{
			get { return s_Orientation; }
			set { s_Orientation = value; }
		}
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}

	public sealed class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (SHA1 sha = SHA1.Create())
				{
					byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					StringBuilder sb = new StringBuilder();
					foreach (byte b in hash) sb.Append(b.ToString("x2"));
					return sb.ToString();
				}
			}
		}
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.FrameworkDescription; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// No input device: no touches and no keys. The mouse button (0) is pressed only by the host's
	// Engine.Click: down in the next frame, up in the frame after, at the position given.
	public sealed class Input
	{
		static Vector3 s_MousePosition;
		static int s_DownFrame = -1;

		internal static void Click(Vector3 position)
		{
			s_MousePosition = position;
			s_DownFrame = Time.frameCount + 1;
		}

		internal static void Reset()
		{
			s_DownFrame = -1;
		}

		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == s_DownFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == s_DownFrame + 1; }
		public static bool GetKey(KeyCode key) { return false; }
	}
}
