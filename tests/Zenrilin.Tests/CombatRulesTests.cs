using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zenrilin.Ingame;
using Zenrilin.Model;

/// <summary>
/// A stage's combat rules on the stand-in engine: the phase clock and the pad spawn of the ICombat
/// classes on a 24-pad grid, the skills created by number, and the HP, combo and skill point
/// changes checked by the integrity store.
/// </summary>
public class CombatRulesTests
{
	/// <summary>
	/// A combat manager whose damage rules are the plain stat changes: a hit on the enemy costs it
	/// the player's attack power, a hit on the player a share of the enemy's attack power.
	/// </summary>
	class TestCombatManager : CombatPlayManager
	{
		public void AddSkill(CombatSkill skill, int slot) { AddSkillByNum(skill, slot); }

		protected override void ProcessLoading() { }
		protected override void ProcessInitStage() { }
		protected override void ProcessThrowBait() { }
		protected override void ProcessInitEnemy() { }
		protected override void ProcessPhase() { }
		protected override void ProcessPhaseEndWait() { }
		protected override void ProcessPhaseChange() { }
		protected override void ProcessDefeatMonster() { }
		protected override void ProcessNextEnemy() { }
		protected override void ProcessNextEnemyWait() { }
		protected override void ProcessFinish() { }
		protected override void ProcessRetryWait() { }
		protected override void ProcessTutorial() { }
		protected override void ProcessFail() { }
		protected override void ProcessFailWait() { }
		protected override void ProcessResumeCountDown() { }
		protected override IEnumerator ProcessStageResult() { yield break; }
		protected override void LoadBundle() { }
		public override void Pause() { }
		public override void Resume() { }
		public override void PauseExit() { }
		public override void SetItemOption(string opt) { itemOpt.Add(opt); }
		public override void ReleaseItemOption(string opt) { itemOpt.Remove(opt); }
		public override void ChangeDeck(DeckType type) { }
		public override void DamageToPlayer(bool isCritical, float damagePercent) { playerCombatStat.ModifyHp(integrity, -Mathf.RoundToInt(enemyCombatStat.GetAttackPower() * damagePercent)); }
		public override void DamageToPlayer(int damage) { playerCombatStat.ModifyHp(integrity, -damage); }
		public override void DamageToEnemy(bool isCritical) { enemyCombatStat.ModifyHp(integrity, -playerCombatStat.GetAttackPower()); }
		public override void DamageToEnemy(int damage) { enemyCombatStat.ModifyHp(integrity, -damage); }
		public override void DamageToEnemyNoEffect(int damage) { enemyCombatStat.ModifyHp(integrity, -damage); }
		protected override void PlayerDead() { }
		protected override void MonsterDead() { }
		public override void TutorialDamageToPlayer(int val) { }
		public override void TutorialDamageToEnemy(int val) { }
		public override void SetMaxComboToResult() { combatResult.SetMaxComboCount(GetComboCount()); }
	}

	static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		T component = Add<T>(name);
		component.transform.parent = parent.transform;
		return component;
	}

	static void SetPrivate(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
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

	static TestCombatManager CreateManager()
	{
		TestCombatManager manager = Add<TestCombatManager>("CombatManager");
		manager.integrity = new CombatIntegrity();
		manager.integrity.Init();
		manager.combatResult = new CombatResult();
		manager.combatResult.Init(manager.integrity);
		manager.skillOpt = new List<string>();
		manager.monsterSkillOpt = new List<string>();
		manager.itemOpt = new List<string>();
		manager.combatSkills = new List<ISkill>();
		for (int i = 0; i < 3; i++)
		{
			manager.combatSkills.Add(new NoneSkill());
			manager.combatSkills[i].Init(manager, new CombatSkill(), i);
		}
		manager.phaseChangeSoundEffect = new CombatPlayManager.PhaseChangeSoundEffect();
		manager.phaseChangeSoundEffect.gameManager = manager;
		manager.stageStatus = StageStatus.PHASE;

		manager.monsterMoveManager = Add<MonsterMoveManager>("MonsterMoveManager");
		manager.monsterMoveManager.monsterMissileList = new List<GameObject>();
		manager.monsterMoveManager.playerMissileList = new List<GameObject>();
		new GameObject("Camera3D", typeof(Camera)).tag = "3DCamera";
		manager.padEffectManager = Add<PadEffectManager>("PadEffectManager");
		SetPrivate(manager.padEffectManager, "gameManager", manager);
		List<GameObject> breakAnimators = new List<GameObject>();
		SetPrivate(manager.padEffectManager, "padBreakAnimator", breakAnimators);
		List<ParticleSystem> particleEffects = new List<ParticleSystem>();
		for (int i = 0; i < 48; i++)
		{
			particleEffects.Add(Add<ParticleSystem>("PadParticleEffect" + i));
		}
		SetPrivate(manager.padEffectManager, "padParticleEffect", particleEffects);
		manager.padsList = new List<Pad>();
		for (int i = 0; i < 24; i++)
		{
			manager.monsterMoveManager.monsterMissileList.Add(null);
			manager.monsterMoveManager.playerMissileList.Add(Add<PlayerMissile>("PlayerMissile" + i).gameObject);
			breakAnimators.Add(Add<tk2dSpriteAnimator>("PadBreakAnimator" + i).gameObject);

			Pad pad = Add<Pad>("Pad" + i);
			pad.ingameManager = manager;
			pad.padAnimator = Child<tk2dSpriteAnimator>(pad.gameObject, "PadAnimator");
			pad.prepareStartSprite = Child<UISprite>(pad.gameObject, "PrepareStart");
			pad.prepareEndSprite = Child<UISprite>(pad.gameObject, "PrepareEnd");
			pad.multiTouchCountLabel = Child<UILabel>(pad.gameObject, "MultiTouchCount");
			pad.amoebaIcon = Child<AmoebaIcon>(pad.gameObject, "AmoebaIcon");
			pad.amoebaIcon.icons = new List<UISprite>();
			// What Pad.Start takes from the prefabs and the scene.
			SetPrivate(pad, "originTransform", pad.transform);
			SetPrivate(pad, "padBackAnimator", new GameObject("PadBackAnimator"));
			SetPrivate(pad, "padBackSkillAnimator", new GameObject("PadBackSkillAnimator"));
			SetPrivate(pad, "movingPadEffect", Add<ParticleSystem>("MovingPadEffect"));
			manager.padsList.Add(pad);
		}

		// What the skills show: the pause-menu icons, the buff strip, the skill name and HP.
		manager.pauseSkillIcon = new GameObject[3];
		manager.skillSound = new AudioSource[3];
		for (int i = 0; i < 3; i++)
		{
			manager.pauseSkillIcon[i] = new GameObject("PauseSkillIcon" + i);
			Child<UISprite>(manager.pauseSkillIcon[i], "Foreground");
			Child<UILabel>(manager.pauseSkillIcon[i], "Label");
			manager.skillSound[i] = Add<AudioSource>("SkillSound" + i);
		}
		manager.playerBuffIconPanel = Add<BuffIconManager>("PlayerBuffIconPanel").gameObject;
		manager.skillNameEffect = new GameObject("SkillNameEffect");
		manager.skillNameEffectLabel = Child<UILabel>(manager.skillNameEffect, "Label");
		manager.padDisplayPanel = new GameObject("PadDisplayPanel");
		manager.playerHpEffect = Add<PlayerHpEffectManager>("PlayerHpEffect").gameObject;
		manager.playerHpBar = Add<CustomUISlider>("PlayerHpBar");
		manager.playerHpLabel = Add<UILabel>("PlayerHpLabel");
		manager.playerHpBarHighLight = Add<WarningScript>("PlayerHpBarHighLight");
		manager.skillPointLabel = Add<UILabel>("SkillPointLabel");
		manager.skillPointHighlight = new GameObject("SkillPointHighlight");
		manager.comboLabel = Add<UILabel>("ComboLabel");
		manager.comboBonusSlider = Add<UISlider>("ComboBonusSlider");
		manager.comboBonusHighlight = Add<ComboBonusHighlight>("ComboBonusHighlight");

		Player player = new Player { baseHp = 500, baseAttackPower = 40 };
		List<Monster> deck = new List<Monster> {
			new Monster { monsterStat = new MonsterStat { hp = 300, attackPower = 60, criticalAttackRate = 0.1, criticalAttackFactor = 0.5 } },
			new Monster { monsterStat = new MonsterStat { hp = 200, attackPower = 100, criticalAttackRate = 0.05, criticalAttackFactor = 0.25 } },
		};
		manager.playerCombatStat = new PlayerCombatStat(manager.integrity, deck, player, 0, 0);
		manager.enemyCombatStat = new EnemyCombatStat(manager.integrity, CreateEnemy(), PlayType.INGAME_COMBAT, null);
		return manager;
	}

	static int LivePads(CombatPlayManager manager)
	{
		return manager.padsList.FindAll(p => p.IsLive()).Count;
	}

	[Fact]
	public void PhasesRunInOrderAndSpawnPadsThroughTheirCombat()
	{
		TestCombatManager manager = CreateManager();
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

		// The fight ends: every pad breaks.
		manager.combatStat.EndCombat();
		manager.padsList.ForEach(p => p.Init());
		Assert.Equal(0, LivePads(manager));

		// The second phase defends with a pattern: one pad per tic at the pattern's places.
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

	[Fact]
	public void DamageGoesThroughTheIntegrityStore()
	{
		TestCombatManager manager = CreateManager();
		manager.combatStat = new CombatStat(CreateEnemy(), manager);

		// Deck and player together: 500 + 300 + 200 HP, 40 + 60 + 100 attack.
		Assert.Equal(1000, manager.playerCombatStat.GetMaxHp());
		Assert.Equal(1000, manager.playerCombatStat.GetCurrentHp(manager.integrity));
		Assert.Equal(200, manager.playerCombatStat.GetAttackPower());
		Assert.Equal(0.15f, manager.playerCombatStat.GetCriticalRate(), 3);

		manager.DamageToEnemy(false);
		Assert.Equal(800, manager.enemyCombatStat.GetCurrentHp(manager.integrity));

		// A miss in the attack phase costs the player the enemy's full attack power.
		manager.combatStat.GetCombat().MissTouch(false);
		Assert.Equal(800, manager.playerCombatStat.GetCurrentHp(manager.integrity));

		// HP stays between 0 and max.
		manager.enemyCombatStat.ModifyHp(manager.integrity, -5000);
		Assert.Equal(0, manager.enemyCombatStat.GetCurrentHp(manager.integrity));
		manager.playerCombatStat.ModifyHp(manager.integrity, 5000);
		Assert.Equal(1000, manager.playerCombatStat.GetCurrentHp(manager.integrity));
		Assert.False(manager.integrity.isChangedValue);

		// HP written behind the store's back is refused, and flagged.
		typeof(FighterStat).GetField("currentHp", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager.playerCombatStat, 999999);
		Assert.Equal(0, manager.playerCombatStat.GetCurrentHp(manager.integrity));
		manager.playerCombatStat.ModifyHp(manager.integrity, -10);
		Assert.Equal(999999, (int)typeof(FighterStat).GetField("currentHp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager.playerCombatStat));
		Assert.True(manager.integrity.isChangedValue);
	}

	[Fact]
	public void ComboAndSkillPointsAreCheckedByTheStore()
	{
		TestCombatManager manager = CreateManager();

		manager.AddSkillCount(2);
		manager.AddSkillCount(3);
		Assert.Equal(5, manager.GetSkillPoint());
		manager.DecreaseSkillCount(4);
		Assert.Equal(1, manager.GetSkillPoint());

		// Skill points changed behind the store's back read as 0 and no longer change.
		typeof(CombatPlayManager).GetField("skillPoint", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, 99);
		Assert.Equal(0, manager.GetSkillPoint());
		manager.AddSkillCount(1);
		Assert.Equal(99, (int)typeof(CombatPlayManager).GetField("skillPoint", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager));
		Assert.True(manager.integrity.isChangedValue);
	}

	static CombatSkill Skill(int skillNum, double buffEffectStat = 0)
	{
		return new CombatSkill { skillNum = skillNum, skillName = "skill" + skillNum, skillGrade = "S", skillType = "ACTIVE", requireComboCount = 10, buffEffectStat = buffEffectStat, buffEffectDuration = 5 };
	}

	[Fact]
	public void SkillsCreatedByNumberSetTheirOptions()
	{
		TestCombatManager manager = CreateManager();
		manager.combatStat = new CombatStat(CreateEnemy(), manager);

		manager.AddSkill(Skill(61), 0);
		Assert.IsType<TouchMaster>(manager.combatSkills[0]);
		Assert.Equal("skill_icon_37", manager.combatSkills[0].GetIconSpriteName());
		Assert.Equal(SkillActivateType.TOUCH_ENCHANT, manager.combatSkills[0].skillActivateType);
		manager.combatSkills[0].Activate();
		Assert.Contains("TouchMaster", manager.skillOpt);
		manager.combatSkills[0].DeActivate();
		Assert.DoesNotContain("TouchMaster", manager.skillOpt);

		manager.AddSkill(Skill(25), 1);
		Assert.IsType<TimeStop>(manager.combatSkills[1]);
		manager.combatSkills[1].Activate();
		Assert.True(manager.timeStop);
		manager.combatSkills[1].DeActivate();
		Assert.False(manager.timeStop);

		// TimeBoost is passive: its option holds from Init until RemovePassive.
		manager.AddSkill(Skill(20, 0.5), 2);
		Assert.IsType<TimeBoost>(manager.combatSkills[2]);
		Assert.Contains("TimeBoost", manager.skillOpt);
		manager.combatSkills[2].RemovePassive();
		Assert.DoesNotContain("TimeBoost", manager.skillOpt);

		manager.AddSkill(Skill(69), 2);
		Assert.IsType<TimeBreak>(manager.combatSkills[2]);
		Assert.Equal("skill_icon_45", manager.combatSkills[2].GetIconSpriteName());
		manager.combatSkills[2].Activate();
		Assert.Contains("TimeBreak", manager.skillOpt);
		Assert.True(manager.combatSkills[2].IsActive());
		manager.combatSkills[2].DeActivate();
		Assert.DoesNotContain("TimeBreak", manager.skillOpt);
	}

	[Fact]
	public void TrollTrollHealsThePlayerUpToMax()
	{
		TestCombatManager manager = CreateManager();
		manager.combatStat = new CombatStat(CreateEnemy(), manager);

		manager.AddSkill(Skill(35, 0.1), 0);
		Assert.IsType<TrollTroll>(manager.combatSkills[0]);
		Assert.True(manager.combatSkills[0].IsGemBonusLastTic());
		manager.playerCombatStat.ModifyHp(manager.integrity, -250);

		manager.combatSkills[0].Activate();
		manager.PlayerBuffTic(0);
		Assert.Equal(850, manager.playerCombatStat.GetCurrentHp(manager.integrity));
		manager.combatSkills[0].DurationActivateLastTic(2f);
		Assert.Equal(1000, manager.playerCombatStat.GetCurrentHp(manager.integrity));
		Assert.False(manager.integrity.isChangedValue);
	}

	[Fact]
	public void SummonLightningStrikesATouchablePad()
	{
		TestCombatManager manager = CreateManager();
		manager.combatStat = new CombatStat(CreateEnemy(), manager);
		manager.combatStat.GetCombat().SetPadIndex();
		manager.bundleSkill = (AssetBundle)Activator.CreateInstance(typeof(AssetBundle), true);

		manager.AddSkill(Skill(7), 0);
		Assert.IsType<SummonLightning>(manager.combatSkills[0]);
		manager.combatSkills[0].effectPrefab = new GameObject("SummonLightning");
		manager.combatSkills[0].Activate();
		Assert.Contains("SummonLightning", manager.skillOpt);

		manager.combatStat.GetCombat().Tic();
		int live = LivePads(manager);
		// No pad is touchable yet, so the strike finds nothing.
		manager.PlayerBuffTic(0);
		Assert.Equal(live, LivePads(manager));

		Pad target = manager.padsList.Find(p => p.IsLive());
		target.status = PadStatus.POSSIBLE_TOUCH_DELAY;
		SetPrivate(target, "isCritical", false);
		manager.PlayerBuffTic(0);
		// The struck pad is cleared as if tapped: it counts as cleared, adds combo and skill
		// points, and fires the player's missile from it.
		Assert.False(target.IsLive());
		Assert.Equal(live - 1, LivePads(manager));
		Assert.Equal(1, manager.combatResult.GetClearPadCount());
		Assert.Equal(1, manager.combatResult.GetOffencePadClearCount());
		Assert.Equal(1, manager.GetComboCount());
		Assert.Equal(1, manager.GetSkillPoint());
		Assert.True(manager.monsterMoveManager.playerMissileList[target.mIndex].activeSelf);

		manager.combatSkills[0].DeActivate();
		Assert.DoesNotContain("SummonLightning", manager.skillOpt);
	}

	[Fact]
	public void TheStoreRefusesAValueChangedBehindItsBack()
	{
		CombatIntegrity integrity = new CombatIntegrity();
		integrity.Init();
		int combo = 0;
		Assert.True(integrity.IsIntegrityValue("CB", combo, combo + 1));
		combo = combo + 1;
		Assert.True(integrity.IsRightValue("CB", combo));

		combo = 50;
		Assert.False(integrity.IsRightValue("CB", combo));
		Assert.False(integrity.IsIntegrityValue("CB", combo, combo + 1));
		Assert.True(integrity.isChangedValue);
		// The store still holds the last value it accepted.
		Assert.True(integrity.IsIntegrityValue("CB", 1, 0));

		integrity.Init();
		Assert.False(integrity.isChangedValue);
	}

	[Fact]
	public void EnumNamesAreTheServerNames()
	{
		// The first name of a value is the one ToString gives, so the names sent and used as keys
		// stay the server's.
		Assert.Equal("COMBAT1", DeckType.ATTACH_1.ToString());
		Assert.Equal("COMBAT5", ((DeckType)5).ToString());
		Assert.Equal(DeckType.COMBAT3, (DeckType)Enum.Parse(typeof(DeckType), "COMBAT3"));
		Assert.Equal("R3", MonsterRarity.R.ToString());
		Assert.Equal("R4", MonsterRarity.LEGEND.ToString());
		Assert.Equal(MonsterRarity.R5, (MonsterRarity)5);
		Assert.Equal("B", MonsterGrade.R.ToString());
		Assert.Equal("FIGHTER", MonsterType.COMBAT.ToString());
		Assert.Equal("OFFENCE", Phase.ATTACK.ToString());
		Assert.Equal(PadType.AMOEBA_CORE, (PadType)3);
		Assert.Equal(GemSlotType.SKILL1, GemSlotType.SKILL_SLOT);

		MonsterPhaseData data = new MonsterPhaseData { phaseType = "defence", combatType = "tic_independent" };
		Assert.Equal(Phase.DEFENCE, data.GetPhaseType());
		Assert.Equal(CombatType.TIC_INDEPENDENT, data.GetCombatType());
	}

	[Fact]
	public void TheResultKeepsOneRecordPerEnemy()
	{
		CombatIntegrity integrity = new CombatIntegrity();
		integrity.Init();
		CombatResult result = new CombatResult();
		result.Init(integrity);

		result.SetMaxCombatTime(60f);
		result.AddRealCombatTime(40f);
		for (int i = 0; i < 4; i++)
		{
			result.AddAllPadCount();
		}
		result.AddClearPadCount();
		result.AddClearPadTime(0.5f);
		result.AddClearPadCount();
		result.AddClearPadTime(1.5f);
		result.SetMaxComboCount(12);
		result.SetMaxComboCount(3);

		result.SetResultNext();
		result.SetMaxCombatTime(60f);
		result.AddRealCombatTime(50f);
		result.AddAllPadCount();
		result.AddFailCount();
		result.SetMaxComboCount(5);

		Assert.Equal(90f, result.GetRealCombatTime());
		Assert.Equal(5, result.GetAllPadCount());
		Assert.Equal(2, result.GetClearPadCount());
		Assert.Equal(1f, result.GetPadClearTimeAverage());
		Assert.Equal(1, result.GetFailCount());
		Assert.Equal(12, result.GetMaxComboCount());
		Assert.Equal(40f, result.GetClearBonusScoreRate());
		// 30 s left over.
		Assert.Equal(3000, result.GetTimeBonusScore());
		Assert.Equal((int)(3000 * (1f + 0.12f + 0.4f)), result.GetScoreSum());
		// The essence dungeon's sheets: records 0 to 9, then 10 to 19.
		Assert.Equal(5, result.GetAllPadCount(0));
		Assert.Equal(0, result.GetAllPadCount(10));
		Assert.False(result.IsWinning());
		result.Win();
		Assert.True(result.IsWinning());
	}
}
