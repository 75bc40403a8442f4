using System;
using System.IO;
using StandIn.Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenrilin.Tests
{
	/// <summary>
	/// The game as the host starts it: a fresh stand-in engine and data folder, the stand-in
	/// server, and the scenes registered. Dispose stops the server.
	/// </summary>
	public sealed class Game : IDisposable
	{
		public readonly GameServer Server;
		public readonly string Folder;

		public Game()
		{
			Folder = Path.Combine(Path.GetTempPath(), "zenrilin-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			Engine.Reset();
			Engine.PersistentDataPath = Folder;
			// Not signed in with Naver, as at a start.
			Zenrilin.Support.Constant.naverPlayer = null;
			Server = Program.Start(Path.Combine(Folder, "server.json"));
			Server.Log = line => { };
		}

		/// <summary>Runs frames, with the host's player tapping, until done() or the time is up.</summary>
		public bool Run(Func<bool> done, float seconds = 20f)
		{
			return Engine.RunUntil(() => { Program.Tap(); return done(); }, seconds);
		}

		/// <summary>The panel shown now in the loaded scene.</summary>
		public static PanelBase Panel
		{
			get { return SceneManager.Instance != null ? SceneManager.Instance.currentPanel : null; }
		}

		/// <summary>The main screen, or the notices it opens over itself.</summary>
		public static bool AtMain
		{
			get { return Application.loadedLevelName == "main" && (Panel is MainPanel || Panel is NoticePanel); }
		}

		/// <summary>Starts at the "login" scene and plays through to the main screen.</summary>
		public void LogIn()
		{
			Application.LoadLevel("login");
			Assert.True(Run(() => AtMain), "the main screen was not reached");
		}

		/// <summary>Goes to a scene the way the game does, and waits for its first panel.</summary>
		public T GoTo<T>(string scene, object param = null) where T : PanelBase
		{
			SceneManager.Instance.GoToScene(scene, param);
			Assert.True(Run(() => Application.loadedLevelName == scene && Panel is T), "the scene " + scene + " did not show " + typeof(T).Name);
			return (T)Panel;
		}

		public void Dispose()
		{
			Server.Stop();
			Engine.Reset();
			try { Directory.Delete(Folder, true); } catch (IOException) { }
		}
	}
}
