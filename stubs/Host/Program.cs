// The host example: plays Unity's part for the game. It starts the stand-in game server, points
// the game's settings at it, registers the scenes, loads "login" as Unity loads a game's first
// scene, and drives the stand-in engine's frame loop, printing what the game logs, until the game
// goes idle or quits. Where the game waits for a tap, the host's player taps (see Tap).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using StandIn.Server;
using UnityEngine;
using Zenrilin.Support;

public static class Program
{
	/// <summary>The size of each blank placeholder asset bundle (the art is missing).</summary>
	const uint PlaceholderBundleSize = 64;

	public static int Main(string[] args)
	{
		GameServer server = Start(Path.Combine(Application.persistentDataPath, "server.json"));
		Application.LoadLevel("login");

		// Idle: nothing new printed for three seconds (the lines of a repeated poll, such as the main
		// scene's feed, are not new); at most two minutes.
		DateTime start = DateTime.Now;
		var output = new CountingWriter(Console.Out);
		Console.SetOut(output);
		while (!Engine.QuitRequested && DateTime.Now - output.Last < TimeSpan.FromSeconds(3) && DateTime.Now - start < TimeSpan.FromMinutes(2))
		{
			Engine.Frame();
			Tap();
			Thread.Sleep(1);
		}
		Console.WriteLine("[Host] scene \"" + Application.loadedLevelName + "\"" + (Engine.QuitRequested ? ", quit" : ", idle"));
		Console.WriteLine("[Host] session id in PlayerPrefs: " + PlayerPrefs.GetString("sid", "(none)"));
		if (InventoryData.Inventory != null)
			Console.WriteLine("[Host] inventory: " + InventoryData.Inventory.monsters.Count + " monsters");
		server.Stop();
		return 0;
	}

	/// <summary>
	/// Starts the stand-in server on a free port of this machine, saving its state in stateFile,
	/// and points the API host setting and the asset-bundle server at it.
	/// </summary>
	public static GameServer Start(string stateFile)
	{
		GameServer server = GameServer.Start(0, stateFile);
		Environment.SetEnvironmentVariable(Constant.API_HOST_SETTING, server.Host);
		AssetBundleManager.imageServerUrlAndroid = server.BundleUrl;
		foreach (ZenrilinAssetBundle bundle in AssetBundleManager.zenrilinAssetBundles.Values)
		{
			bundle.androidFileSize = PlaceholderBundleSize;
			server.BundleSizes[Path.GetFileName(bundle.Url)] = PlaceholderBundleSize;
		}
		Scenes.RegisterAll();
		return server;
	}

	/// <summary>
	/// The player's taps where the start-up waits for one: OK on a message, both boxes and Agree on
	/// the terms, the guest log-in, a nickname when the game asks for one, and the daily reward screens.
	/// </summary>
	public static void Tap()
	{
		foreach (CommonPopup popup in UnityEngine.Object.FindObjectsOfType<CommonPopup>())
		{
			if (!(popup is LoadingPopup) && !(popup is BannerText) && popup.gameObject.activeInHierarchy && popup.OkButton.activeSelf)
			{
				Console.WriteLine("[Host] tap OK on \"" + popup.Message + "\"");
				popup.OnClickOk();
			}
		}

		foreach (MonoBehaviour screen in new MonoBehaviour[0].Concat(UnityEngine.Object.FindObjectsOfType<RewardEnd>()).Concat(UnityEngine.Object.FindObjectsOfType<RewardContinue>()))
		{
			if (screen.gameObject.activeInHierarchy)
			{
				if (tappedScreens.Add(screen))
					Console.WriteLine("[Host] tap " + screen.GetType().Name);
				screen.SendMessage("OnClick");
			}
		}

		SceneManager manager = SceneManager.Instance;
		PanelBase panel = manager != null ? manager.currentPanel : null;
		if (panel == null || !panel.gameObject.activeInHierarchy || panel == tapped)
			return;

		if (panel is SelectLoginMethodPanel)
		{
			Console.WriteLine("[Host] tap \"guest\"");
			panel.SendMessage("OnClickGuest");
		}
		else if (panel is TermsConditionsPanel)
		{
			TermsConditionsPanel terms = (TermsConditionsPanel)panel;
			Console.WriteLine("[Host] tick both terms boxes, tap \"agree\"");
			terms.checkbox1.isChecked = terms.checkbox2.isChecked = true;
			terms.SendMessage("OnClickAgree");
		}
		else if (panel is InputNicknamePanel)
		{
			InputNicknamePanel nickname = (InputNicknamePanel)panel;
			nickname.nickname.text = "Hunter" + DateTime.Now.ToString("HHmmss");
			Console.WriteLine("[Host] nickname " + nickname.nickname.text);
			nickname.OnClickOK();
		}
		else
		{
			return;
		}
		tapped = panel;
	}

	static PanelBase tapped;
	static readonly HashSet<MonoBehaviour> tappedScreens = new HashSet<MonoBehaviour>();

	/// <summary>Remembers when the game last printed.</summary>
	class CountingWriter : TextWriter
	{
		readonly TextWriter inner;
		public DateTime Last = DateTime.Now;
		readonly HashSet<string> seen = new HashSet<string>();

		public CountingWriter(TextWriter inner) { this.inner = inner; }

		public override System.Text.Encoding Encoding { get { return inner.Encoding; } }

		public override void Write(char value) { Last = DateTime.Now; inner.Write(value); }

		public override void Write(string value) { Last = DateTime.Now; inner.Write(value); }

		public override void WriteLine(string value) { if (seen.Add(value)) Last = DateTime.Now; inner.WriteLine(value); }
	}
}
