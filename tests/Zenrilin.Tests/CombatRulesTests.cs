using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;
using Zenrilin.Ingame;
using Zenrilin.Model;
using Zenrilin.Tests;
using Zenrilin.Util;

/// <summary>
/// A stage's combat rules on the combat manager of the "ingame" scene, in stage 1-1's first fight:
/// the phase clock and the pad spawn of the ICombat classes on the 24-pad grid, the deck's skills
/// created by number, and the HP, combo and skill point changes checked by the integrity store.
/// </summary>
public class CombatRulesTests
{
	/// <summary>Logs in (unless at the main screen already) and starts stage 1-1 with the deck's
	/// monsters holding the skills given, slot by slot. The fight's frames stand still until the
	/// test runs them.</summary>
	static IngameManager Fight(Game game, params CombatSkill[] skills)
	{
		if (!Game.AtMain)
			game.LogIn();
		foreach (Monster monster in InventoryData.Inventory.GetDeck(DeckType.COMBAT1))
		{
			int slot = monster.GetSlotNumber(DeckType.COMBAT1) - 1;
			if (slot < skills.Length)
			{
				monster.combatSkills = new List<CombatSkill> { skills[slot] };
				monster.combatSkill = skills[slot];
			}
		}
		return StageTests.Start(game, StageTests.DeckScreen(game));
	}

	static CombatSkill Skill(int skillNum, double buffEffectStat = 0)
	{
		return new CombatSkill { skillNum = skillNum, skillName = "skill" + skillNum, skillGrade = "S", skillType = "ACTIVE", requireComboCount = 10, buffEffectStat = buffEffectStat, buffEffectDuration = 5 };
	}

	static MonsterPhaseData PhaseData(int order, string phaseType, string combatType, int minPad, int maxPad)
	{
		return new MonsterPhaseData {
			phaseOrder = order, phaseType = phaseType, combatType = combatType,
			phaseTime = 10, ticInterval = 0.5, phaseInterval = 1,
			padForecastTime = 0.5, padAppearTime = 2, padCoolTime = 0.3,
			minConcurrentPad = minPad, maxConcurrentPad = maxPad, maxShowPad = 24,
			gridColumnCount = 6, gridRowCount = 4,
			patternDatas = new List<PatternData> {
				new PatternData { rowOrder = 1, columnOrder = 2, interval = 0.5, padForecastTime = 0.5, padDelayTime = 2 },
				new PatternData { rowOrder = 3, columnOrder = 5, interval = 0.5, padForecastTime = 0.5, padDelayTime = 2 },
			},
		};
	}

	static Enemy CreateEnemy()
	{
		return new Enemy {
			monsterNum = 7, monsterName = "enemy", hp = 1000, attackPower = 200, combatSec = 60,
			criticalAttackRate = 0, criticalAttackFactor = 0.5,
			// Out of order on purpose: the phases run in phaseOrder.
			monsterPhaseDatas = new List<MonsterPhaseData> {
				PhaseData(2, "defence", "pattern", 1, 1),
				PhaseData(1, "offence", "continuous", 3, 5),
			},
		};
	}

	static int LivePads(CombatPlayManager manager)
	{
		return manager.padsList.FindAll(p => p.IsLive()).Count;
	}

	[Fact]
	public void PhasesRunInOrderAndSpawnPadsThroughTheirCombat()
	{
		using (var game = new Game())
		{
			IngameManager manager = Fight(game);
			// The fight's own pads break, and an enemy of two phases takes the grid.
			manager.combatStat.EndCombat();
			manager.padsList.ForEach(p => p.Init());
			manager.combatStat = new CombatStat(CreateEnemy(), manager);
			manager.combatStat.GetCombat().SetPadIndex();

			Assert.Equal(Phase.OFFENCE, manager.combatStat.GetCurrentPhase());
			Assert.IsType<CombatContinuous>(manager.combatStat.GetCombat());
			Assert.Equal(60f, manager.combatStat.GetCombatTime());
			Assert.Equal(10f, manager.combatStat.GetPhaseTime());
			Assert.Same(manager.combatStat.GetCombat(), manager.padsList[5].combatManager);

			// A continuous wave puts 3 to 5 normal attack pads on the empty grid, and no second
			// wave while one of them lives.
			manager.combatStat.GetCombat().Tic();
			int wave = LivePads(manager);
			Assert.InRange(wave, 3, 5);
			Assert.All(manager.padsList.FindAll(p => p.IsLive()), p => {
				Assert.Equal(PadType.NORMAL, p.padType);
				Assert.Equal(Phase.OFFENCE, p.phaseType);
				Assert.Equal(PadStatus.IMPOSSIBLE_TOUCH_DELAY, p.status);
			});
			manager.combatStat.GetCombat().Tic();
			Assert.Equal(wave, LivePads(manager));

			// The second phase defends with a pattern.
			manager.combatStat.EndCombat();
			manager.padsList.ForEach(p => p.Init());
			manager.combatStat.PhaseChange();
			Assert.Equal(Phase.OFFENCE, manager.combatStat.GetBeforePhase());
			Assert.Equal(Phase.DEFENCE, manager.combatStat.GetCurrentPhase());
			Assert.IsType<CombatPattern>(manager.combatStat.GetCombat());
			Assert.Same(manager.combatStat.GetCombat(), manager.padsList[0].combatManager);

			// After the last phase the first one comes back.
			manager.combatStat.PhaseChange();
			Assert.Equal(Phase.OFFENCE, manager.combatStat.GetCurrentPhase());
			Assert.IsType<CombatContinuous>(manager.combatStat.GetCombat());
		}
	}

	[Fact]
	public void DamageGoesThroughTheIntegrityStore()
	{
		using (var game = new Game())
		{
			IngameManager manager = Fight(game);
			PlayerCombatStat player = manager.playerCombatStat;
			EnemyCombatStat enemy = manager.enemyCombatStat;
			CombatIntegrity integrity = manager.integrity;

			// Deck and player together.
			Assert.Equal(SessionUtil.FindPlayer().baseHp + manager.playerDecks.Sum(m => m.monsterStat.hp), player.GetMaxHp());
			Assert.Equal(SessionUtil.FindPlayer().baseAttackPower + manager.playerDecks.Sum(m => m.monsterStat.attackPower), player.GetAttackPower());
			Assert.Equal(player.GetMaxHp(), player.GetCurrentHp(integrity));

			manager.DamageToEnemy(10);
			Assert.Equal(enemy.GetMaxHp() - 10, enemy.GetCurrentHp(integrity));
			Assert.Equal("-10", manager.monsterMoveManager.GetComponentInChildren<DamageLabel>().GetComponent<UILabel>().text);

			// A miss in the attack phase costs the player the enemy's attack power, give or take a tenth.
			manager.combatStat.GetCombat().MissTouch(false);
			Assert.InRange(player.GetMaxHp() - player.GetCurrentHp(integrity), Mathf.RoundToInt(enemy.GetAttackPower() * 0.9f), Mathf.RoundToInt(enemy.GetAttackPower() * 1.1f));

			// HP stays between 0 and max.
			enemy.ModifyHp(integrity, -5000);
			Assert.Equal(0, enemy.GetCurrentHp(integrity));
			player.ModifyHp(integrity, 5000);
			Assert.Equal(player.GetMaxHp(), player.GetCurrentHp(integrity));
			Assert.False(integrity.isChangedValue);

			// HP written behind the store's back is refused, and flagged.
			FieldInfo currentHp = typeof(FighterStat).GetField("currentHp", BindingFlags.Instance | BindingFlags.NonPublic);
			currentHp.SetValue(player, 999999);
			Assert.Equal(0, player.GetCurrentHp(integrity));
			player.ModifyHp(integrity, -10);
			Assert.Equal(999999, (int)currentHp.GetValue(player));
			Assert.True(integrity.isChangedValue);
		}
	}

	[Fact]
	public void ComboAndSkillPointsAreCheckedByTheStore()
	{
		using (var game = new Game())
		{
			IngameManager manager = Fight(game);
			int points = manager.GetSkillPoint();

			manager.AddSkillCount(2);
			manager.AddSkillCount(3);
			Assert.Equal(points + 5, manager.GetSkillPoint());
			manager.DecreaseSkillCount(4);
			Assert.Equal(points + 1, manager.GetSkillPoint());

			// Skill points changed behind the store's back read as 0 and no longer change.
			FieldInfo skillPoint = typeof(CombatPlayManager).GetField("skillPoint", BindingFlags.Instance | BindingFlags.NonPublic);
			skillPoint.SetValue(manager, 99);
			Assert.Equal(0, manager.GetSkillPoint());
			manager.AddSkillCount(1);
			Assert.Equal(99, (int)skillPoint.GetValue(manager));
			Assert.True(manager.integrity.isChangedValue);
		}
	}

	[Fact]
	public void SkillsCreatedByNumberSetTheirOptions()
	{
		using (var game = new Game())
		{
			IngameManager manager = Fight(game, Skill(61), Skill(25), Skill(20, 0.5));

			Assert.IsType<TouchMaster>(manager.combatSkills[0]);
			Assert.Equal("skill_icon_37", manager.combatSkills[0].GetIconSpriteName());
			Assert.Equal(SkillActivateType.TOUCH_ENCHANT, manager.combatSkills[0].skillActivateType);
			manager.combatSkills[0].Activate();
			Assert.Contains("TouchMaster", manager.skillOpt);
			manager.combatSkills[0].DeActivate();
			Assert.DoesNotContain("TouchMaster", manager.skillOpt);

			Assert.IsType<TimeStop>(manager.combatSkills[1]);
			manager.combatSkills[1].Activate();
			Assert.True(manager.timeStop);
			manager.combatSkills[1].DeActivate();
			Assert.False(manager.timeStop);

			// TimeBoost is passive: its option holds from the stage's start until RemovePassive.
			Assert.IsType<TimeBoost>(manager.combatSkills[2]);
			Assert.Contains("TimeBoost", manager.skillOpt);
			manager.combatSkills[2].RemovePassive();
			Assert.DoesNotContain("TimeBoost", manager.skillOpt);
		}
	}

	[Fact]
	public void TrollTrollHealsThePlayerUpToMax()
	{
		using (var game = new Game())
		{
			IngameManager manager = Fight(game, Skill(35, 0.1));
			PlayerCombatStat player = manager.playerCombatStat;
			Assert.IsType<TrollTroll>(manager.combatSkills[0]);
			Assert.True(manager.combatSkills[0].IsGemBonusLastTic());
			player.ModifyHp(manager.integrity, -250);

			// A tic heals a tenth of max HP, the last tic twice that, up to max.
			manager.combatSkills[0].Activate();
			manager.PlayerBuffTic(0);
			Assert.Equal(player.GetMaxHp() - 250 + player.GetMaxHp() / 10, player.GetCurrentHp(manager.integrity));
			manager.combatSkills[0].DurationActivateLastTic(2f);
			Assert.Equal(player.GetMaxHp(), player.GetCurrentHp(manager.integrity));
			Assert.False(manager.integrity.isChangedValue);
		}
	}

	[Fact]
	public void DurationGemLengthensTheSkillButKeepsALongerCoolTime()
	{
		using (var game = new Game())
		{
			// The first deck monster's skill slot holds a gem adding 1.5 s to the skill's effect.
			game.LogIn();
			lock (game.Server.State)
			{
				JsonData account = game.Server.State.Data["accounts"][0], gem = game.Server.State.Gem(9, 8, 3, "Duration +##", 1.5);
				account["gems"].Add(gem);
				account["monsters"].Cast<JsonData>().Single(m => m["monsterDecks"].Cast<JsonData>().Any(d => (string)d["deckType"] == "COMBAT1" && (int)d["deckNum"] == 1))["gemSkill"] = gem["playerGemNum"];
			}
			SceneManager.Instance.LoadInventoryObject();
			Assert.True(game.Run(() => InventoryData.Inventory.playerGems.Any(g => g.gemKind == 8)));
			CombatSkill skill = Skill(25);
			skill.coolTime = 7;
			IngameManager manager = Fight(game, skill);

			// 5 s + 1.5 s is still shorter than the 7 s cool time, which stays.
			Assert.Equal(6.5f, manager.combatSkills[0].GetDuration());
			Assert.Equal(7f, manager.combatSkills[0].GetCoolTime());
		}
	}

	[Fact]
	public void SummonLightningStrikesATouchablePad()
	{
		using (var game = new Game())
		{
			IngameManager manager = Fight(game, Skill(7));
			Assert.IsType<SummonLightning>(manager.combatSkills[0]);
			manager.combatSkills[0].Activate();
			Assert.Contains("SummonLightning", manager.skillOpt);

			// Until a pad can be touched, the strike finds nothing.
			Assert.True(game.Run(() => LivePads(manager) > 0));
			int live = LivePads(manager);
			manager.PlayerBuffTic(0);
			Assert.Equal(live, LivePads(manager));

			Assert.True(game.Run(() => manager.padsList.Any(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY)));
			List<Pad> touchable = manager.padsList.FindAll(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY);
			live = LivePads(manager);
			int cleared = manager.combatResult.GetClearPadCount(), combo = manager.GetComboCount(), points = manager.GetSkillPoint();
			manager.PlayerBuffTic(0);
			// The struck pad is cleared as if tapped: it counts as cleared, adds combo and skill
			// points, and fires the player's missile from it.
			Pad target = touchable.Single(p => !p.IsLive());
			Assert.Equal(live - 1, LivePads(manager));
			Assert.Equal(cleared + 1, manager.combatResult.GetClearPadCount());
			Assert.Equal(combo + 1, manager.GetComboCount());
			Assert.Equal(points + 1, manager.GetSkillPoint());
			Assert.True(manager.monsterMoveManager.playerMissileList[target.mIndex].activeSelf);

			manager.combatSkills[0].DeActivate();
			Assert.DoesNotContain("SummonLightning", manager.skillOpt);
		}
	}
}
