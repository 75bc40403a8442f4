using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Zenrilin.Model;
using Zenrilin.Util;

namespace Zenrilin.Tests
{
	public class StageTests
	{
		readonly ITestOutputHelper output;
		public StageTests(ITestOutputHelper output) { this.output = output; }

		[Fact]
		public void Explore()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var theme = game.GoTo<ThemePanel>("theme");
				Assert.True(game.Run(() => theme.ThemeListItems[0].Theme != null));
				theme.SendMessage("OnCompleteSceneAnimation");
				Assert.True(game.Run(() => theme.ThemeListItems[0].Theme.unlockTier == 1));
				theme.ThemeListItems[0].SendMessage("OnClick");
				Assert.True(game.Run(() => Game.Panel is StagePanel && ((StagePanel)Game.Panel).StageListItemPrefab.activeSelf));
				var stage = (StagePanel)Game.Panel;
				var items = stage.StageListPanel.GetComponentsInChildren<StageListItem>();
				output.WriteLine("stage items: " + items.Length);
				items[0].SendMessage("OnClick");
				Assert.True(game.Run(() => Game.Panel is StageReadyPanel && Game.Panel.gameObject.activeInHierarchy));
				Game.Panel.SendMessage("OnClickReady");
				Assert.True(game.Run(() => Game.Panel is CombatDeckSelectPanel && Game.Panel.gameObject.activeInHierarchy));
				game.Run(() => false, 1);
				Game.Panel.SendMessage("OnClickGo");
				Assert.True(game.Run(() => Application.loadedLevelName == "ingame", 30));
				var manager = UnityEngine.Object.FindObjectOfType<IngameManager>();
				for (int k = 0; k < 20; k++)
				{
					game.Run(() => false, 1);
					output.WriteLine(k + " status " + manager.stageStatus + " live " + manager.padsList.Count(p => p.IsLive()) + " touch " + manager.padTouchPossible + " loading " + manager.loadingPanel.activeSelf + " t=" + Time.time);
				}
			}
		}
	}
}
