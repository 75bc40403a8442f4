using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// Combat manager of scene "essenceDungeonIngame". The enemies of the start result are fought one
/// after another on one clock each; every defeat sends essence to the bowl and merges the next
/// monster into the growing one. The run ends on death, time over or the last enemy, is reported
/// with the start's playNum and shown on the result panel. playLevel is the zero-based enemy index.
/// </summary>
public class EssenceDungeonManager : CombatPlayManager
{
	// Where the result screen's essence effects fly to.
	public GameObject commonEssence;
	// Prefab carrying ED_GainEssenceEffect.
	public GameObject essenceEffect;
	public ED_ResultPanel resultPanel;
	public ED_LevelChangeLabel levelChangeLabel;
	public TweenScale essenceBowlTween;

	private EssenceDungeonStartResult startResult;

	private void Awake()
	{
		loadingPanel.SetActive(true);
		ingamePanel.header.BackPanel.SetActive(false);
	}

	protected override void LoadBundle()
	{
		bundleSkill = AssetBundleManager.getAssetBundle("playerSkill", true);
		bundleMonster = AssetBundleManager.getAssetBundle("ingameMonster", true);

		monsterAPIncrease = (GameObject)bundleSkill.Load("AttackPowerIncrease", typeof(GameObject));
		nextMonsterPrefab = (GameObject)bundleMonster.Load("NextMonster", typeof(GameObject));
		babyMonsterPrefab = (GameObject)bundleMonster.Load("BabyMonster", typeof(GameObject));

		monster2D = NGUITools.AddChild(monsterMoveManager.gameObject, (GameObject)bundleMonster.Load("Monster", typeof(GameObject)));
		monster2D.transform.localScale = new Vector3(0.10f, 0.10f, 0.10f);
	}

	private IEnumerator Start()
	{
		return StartCombat(CallEssenceDungeonStartApi(), () => startResult != null, () =>
		{
			SetDeck(ingamePanel.stageParam.deckType);
			SetEnemy();
		});
	}

	/// <summary>
	/// Builds the player's stat, cards and skills from a deck; used at start and by ChangeDeck.
	/// </summary>
	private void SetDeck(DeckType deckType)
	{
		currentDeckType = deckType;
		playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(deckType);
		playerCombatStat = new PlayerCombatStat(integrity, playerDecks, player, 0, 0);
		SetDeckMonsters(deckType);
	}

	/// <summary>
	/// The enemy at playLevel becomes the opponent and joins the result's list of enemies reached.
	/// </summary>
	private void SetEnemy()
	{
		Enemy enemy = startResult.enemies[playLevel];
		enemyCombatStat = new EnemyCombatStat(integrity, enemy, Zenrilin.Model.PlayType.INGAME_COMBAT, null);
		combatStat = new CombatStat(enemy, this);
		combatStat.GetCombat().SetPadIndex();
		combatResult.enemies.Add(enemy);
	}

	private IEnumerator CallEssenceDungeonStartApi()
	{
		ApiRequest<EssenceDungeonStartResult> request = ApiRequestFactory.EssenceDungeonStart(
			(short)ingamePanel.stageParam.CombatDeckNum,
			ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.ESSENCE_PRACTICE);
		return request.Send(r => startResult = r, null);
	}

	private IEnumerator CallEssenceDungeonEndApi()
	{
		EssenceDungeonCombatResult result = new EssenceDungeonCombatResult();
		result.playNum = startResult.playNum;
		result.level = (short)playLevel;
		result.score = combatResult.GetScoreSum();
		result.playTime = combatResult.GetRealCombatTime();
		result.appearPadCount = combatResult.GetAllPadCount();
		result.successPadCount = combatResult.GetClearPadCount();
		result.maxCombo = !integrity.isChangedValue ? combatResult.GetMaxComboCount() : combatResult.GetMaxComboCount() + 100000;
		result.failCount = combatResult.GetFailCount();
		result.attackPadCount = combatResult.GetOffencePadClearCount();
		result.defencePadCount = combatResult.GetDefencePadClearCount();
		result.multiTouchPadCount = combatResult.GetMultiTouchPadClearCount();
		result.slicePadCount = combatResult.GetSlicePadClearCount();
		result.averagePadClearTime = combatResult.GetPadClearTimeAverage();

		// Get Checksum
		string checkSumFactors = Constant.CHECKSUM + startResult.playNum.ToString() + result.level.ToString();
		SHA1 sha1 = new SHA1CryptoServiceProvider();
		byte[] checkSumByte = sha1.ComputeHash(UTF8Encoding.UTF8.GetBytes(checkSumFactors));
		result.cs = BitConverter.ToString(checkSumByte).Replace("-", string.Empty).ToLower();

		ApiRequest<object> request = ApiRequestFactory.EssenceDungeonEnd(result);
		return request.Send();
	}

	private void Update()
	{
		ProcessStageStatus();

		if (IsCombatPhase() && !wasCallCoroutineStageResult)
		{
			deckSelectButton.AddTime(Time.deltaTime);
			if (!CountDownCombatTime())
			{
				return;
			}
		}

		ProcessSkillTimers();

		TouchCheck();
	}

	/// <summary>
	/// No bait in the essence dungeon: the first monster pops at once.
	/// </summary>
	protected override void ProcessThrowBait()
	{
		stageStatus = StageStatus.INIT_ENEMY;
		monsterMoveManager.FirstMonsterPop();
		levelChangeLabel.Play(playLevel);
	}

	/// <summary>
	/// The beaten monster stays: it sends its essence to the bowl and goes back to the centre, where
	/// MonsterMoveManager launches the next monster at it.
	/// </summary>
	protected override void ProcessDefeatMonster()
	{
		if (isDeadMonster == false)
		{
			if (monsterMoveManager.monsterState != MonsterMoveManager.MonsterState.DEAD)
			{
				foreach (ISkill skill in combatSkills)
				{
					skill.DeActivate();
				}

				NGUITools.AddChild(center, essenceEffect).GetComponent<ED_GainEssenceEffect>().SetTarget(true);
				monsterMoveManager.ChangeState("DEAD");
			}
		}
		else
		{
			playLevel++;
			levelChangeLabel.Play(playLevel);
			stageStatus = StageStatus.NEXT_ENEMY_WAIT;
		}
	}

	/// <summary>
	/// The base class's nextEnemyEnter counts each merged monster in monsterPopupCount, one per
	/// level.
	/// </summary>
	protected override void ProcessNextEnemyWait()
	{
		if (monsterPopupCount >= playLevel)
		{
			stageStatus = StageStatus.NEXT_ENEMY;
		}
	}

	protected override void ProcessNextEnemy()
	{
		if (isNextEnemyInit == false)
		{
			enemyHpLabel.gameObject.SetActive(false);
			SetEnemy();

			for (int i = monsterCombatSkills.Count - 1; i >= 0; i--)
			{
				monsterCombatSkills[i].DeActivate();
				monsterCombatSkills[i].RemovePassive();
				monsterCombatSkills.RemoveAt(i);
			}

			isNextEnemyInit = true;
			isDeadMonster = false;
			padTouchPossible = false;
		}

		enemyHpBar.sliderValue = Mathf.Min(enemyHpBar.sliderValue + Time.deltaTime, 1.0f);
		if (enemyHpBar.sliderValue == 1.0f)
		{
			ShowEnemyHpLabel();
			isNextEnemyInit = false;
			stageStatus = StageStatus.NONE;
			StartCoroutine(BeginCombat(0.0f));

			combatResult.SetResultNext();
			combatResult.SetMaxCombatTime(combatStat.GetCombatTime());
			monsterMoveManager.ChangeState("MOVE_CENTER");
		}
	}

	/// <summary>
	/// Reports the run, then shows the result sheets up to the level reached.
	/// </summary>
	protected override IEnumerator ProcessStageResult()
	{
		SetButtonsEnable(false);
		padTouchPossible = false;

		yield return StartCoroutine(CallEssenceDungeonEndApi());

		if (winning)
		{
			while (!monsterMoveManager.lastMonsterEffectPlayed)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
		yield return new WaitForSeconds(1.0f);

		gameObject.GetComponent<AudioSource>().Stop();
		if (configSFX && winning)
		{
			AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/se_victory_celebration"), gameObject.transform.position);
			AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Voice/voice_win"), gameObject.transform.position);
		}

		stageStatus = StageStatus.FINISH;
		fadePanel.SetActive(true);
		resultPanel.gameObject.SetActive(true);
		resultPanel.ShowResult(playLevel);
	}

	public bool IsWinning()
	{
		return winning;
	}

	public void BowlAnimationPlay()
	{
		essenceBowlTween.Reset();
		essenceBowlTween.Play(true);
	}

	/// <summary>
	/// The last enemy of the list wins the run; any other goes to DEFEAT_MONSTER.
	/// </summary>
	protected override void EnemyDefeated()
	{
		if (playLevel == startResult.enemies.Count - 1)
		{
			monsterMoveManager.monsterState = MonsterMoveManager.MonsterState.LAST_MONSTER_DEAD;
			base.EnemyDefeated();
		}
		else
		{
			stageStatus = StageStatus.DEFEAT_MONSTER;
			beforeStatus = StageStatus.DEFEAT_MONSTER;
		}
	}

	/// <summary>
	/// From the in-game deck change panel: the new deck's stat and skills replace the old, then play
	/// resumes.
	/// </summary>
	public override void ChangeDeck(DeckType type)
	{
		ResetSkill(true);
		SetDeck(type);
		ShowPlayerHpLabel();
		Resume();
	}
}
