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
				float end = Time.realtimeSinceStartup + 60;
				int taps = 0;
				while (Time.realtimeSinceStartup < end && manager != null && !manager.captureMonsterPanel.activeSelf)
				{
					if (manager.firstCombatHelperPanel.activeSelf)
					{
						output.WriteLine("help at " + manager.stageStatus);
						manager.SendMessage("Resume");
					}
					Pad pad = manager.padsList.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY);
					if (pad != null && manager.padTouchPossible)
					{
						Engine.Click(pad.screenPos);
						taps++;
					}
					Engine.RunFrames(2);
					if (taps % 10 == 1) output.WriteLine("status " + manager.stageStatus + " taps " + taps + " enemyHp " + (manager.enemyCombatStat == null ? -1 : manager.enemyCombatStat.GetCurrentHp(manager.integrity)));
				}
				output.WriteLine("end status " + (manager == null ? "gone" : manager.stageStatus.ToString()) + " scene " + Application.loadedLevelName);
				output.WriteLine("confirm " + game.Run(() => manager.combatEndConfirmButton.isEnabled));
				var server = game.Server.State.Data["accounts"][0];
				output.WriteLine("server: " + server["stageResults"].ToJson() + " monsters " + server["monsters"].Count + " xp " + server["player"]["xp"] + " inv " + InventoryData.Inventory.monsters.Count);
				manager.SendMessage("MoveStage");
				output.WriteLine("back " + game.Run(() => Application.loadedLevelName != "ingame" && Game.Panel != null && Game.Panel.gameObject.activeInHierarchy));
				game.Run(() => false, 2);
				output.WriteLine("scene " + Application.loadedLevelName + " panel " + Game.Panel);			}
		}
	}
}
