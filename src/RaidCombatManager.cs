using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// Combat manager of scene "raidIngame". The raid boss of the start result is fought on one clock
/// while the friends who lend their bonus fly by. The fight ends on death, time over or the boss's
/// HP reaching 0; the damage dealt is reported and shown on the result panel with the damage saved
/// before.
/// </summary>
public class RaidCombatManager : CombatPlayManager
{
	public RaidResultPanel raidResultPanel;
	public List<RaidFriendFlightMove> friendFlights;

	private RaidStartResult startResult;
	// The boss's shared HP when this fight began.
	private int startHp;

	private void Awake()
	{
		loadingPanel.SetActive(true);
		ingamePanel.header.BackPanel.SetActive(false);
	}

	protected override void LoadBundle()
	{
		bundleSkill = AssetBundleManager.getAssetBundle("playerSkill", true);
		monsterAPIncrease = (GameObject)bundleSkill.Load("AttackPowerIncrease", typeof(GameObject));
	}

	private IEnumerator Start()
	{
		return StartCombat(CallRaidStartApi(), () => startResult != null, () =>
		{
			SetDeck(ingamePanel.stageParam.deckType);
			enemyCombatStat = new EnemyCombatStat(integrity, startResult.raidEnemy, Zenrilin.Model.PlayType.INGAME_COMBAT, startResult.raidRunningStatus);
			startHp = enemyCombatStat.GetCurrentHp(integrity);
			// The raid boss fights with its raid phases.
			startResult.raidEnemy.monsterPhaseDatas = startResult.raidEnemy.raidMonsterPhaseData;
			combatStat = new CombatStat(startResult.raidEnemy, this);
			combatStat.GetCombat().SetPadIndex();

			if (configBGM)
			{
				gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Raid/raid_ingame_bgm");
				gameObject.GetComponent<AudioSource>().loop = true;
				gameObject.GetComponent<AudioSource>().volume = 0.5f;
				gameObject.GetComponent<AudioSource>().Play();
			}
		});
	}

	/// <summary>
	/// Builds the player's stat, cards and skills from the deck. The friend bonus is a percent of
	/// the deck's HP and attack power; a negative one counts as 0.
	/// </summary>
	private void SetDeck(DeckType deckType)
	{
		currentDeckType = deckType;
		playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(deckType);
		PlayerCombatStat deckStat = new PlayerCombatStat(integrity, playerDecks, player);
		RaidFriendBonus bonus = ingamePanel.stageParam.raidInfo.friendBonus;
		playerCombatStat = new PlayerCombatStat(integrity, playerDecks, player,
			(int)(Math.Max(bonus.addHp, 0) / 100 * deckStat.GetMaxHp()),
			(int)(Math.Max(bonus.addAttackPower, 0) / 100 * deckStat.GetAttackPower()));
		SetDeckMonsters(deckType);
	}

	private IEnumerator CallRaidStartApi()
	{
		ApiRequest<RaidStartResult> request = ApiRequestFactory.RaidStart(
			ingamePanel.stageParam.raidInfo.raidRunningStatus.statusNum,
			(short)ingamePanel.stageParam.CombatDeckNum);
		return request.Send(r => startResult = r, null);
	}

	/// <summary>
	/// Reports the damage dealt as the score, keyed by the raid's status and this play's history
	/// number.
	/// </summary>
	private IEnumerator CallRaidEndApi()
	{
		CombatResultForApi form = new CombatResultForApi();
		form.stagePlayNum = startResult.playerRaidHistory.raidHistoryNum;
		form.score = GetDamage();
		form.clearTime = combatResult.GetRealCombatTime();
		form.appearPadCount = (short)combatResult.GetAllPadCount();
		form.successPadCount = (short)combatResult.GetClearPadCount();
		form.maxCombo = (short)combatResult.GetMaxComboCount();
		form.failCount = (short)combatResult.GetFailCount();
		form.attackPadCount = (short)combatResult.GetOffencePadClearCount();
		form.defencePadCount = (short)combatResult.GetDefencePadClearCount();
		form.multiTouchPadCount = (short)combatResult.GetMultiTouchPadClearCount();
		form.slicePadCount = (short)combatResult.GetSlicePadClearCount();
		form.averagePadClearTime = combatResult.GetPadClearTimeAverage();

		// Get Checksum
		string checkSumFactors = Constant.CHECKSUM + form.stagePlayNum.ToString() + form.score.ToString();
		SHA1 sha1 = new SHA1CryptoServiceProvider();
		byte[] checkSumByte = sha1.ComputeHash(UTF8Encoding.UTF8.GetBytes(checkSumFactors));
		form.cs = BitConverter.ToString(checkSumByte).Replace("-", string.Empty).ToLower();

		RaidCombatResult result = new RaidCombatResult();
		result.id = startResult.raidRunningStatus.statusNum;
		result.num = startResult.playerRaidHistory.raidHistoryNum;
		result.checkSum = form.cs;
		result.combatResult = form;

		ApiRequest<object> request = ApiRequestFactory.RaidEnd(result);
		return request.Send();
	}

	private int GetDamage()
	{
		return startHp - enemyCombatStat.GetCurrentHp(integrity);
	}

	private void Update()
	{
		ProcessStageStatus();

		if (IsCombatPhase() && !wasCallCoroutineStageResult)
		{
			if (!CountDownCombatTime())
			{
				return;
			}
		}

		ProcessSkillTimers();

		TouchCheck();
	}

	/// <summary>
	/// Instead of a bait, the friends named in the start result fly by; the boss pops at once.
	/// </summary>
	protected override void ProcessThrowBait()
	{
		stageStatus = StageStatus.INIT_ENEMY;
		monsterMoveManager.FirstMonsterPop();
		for (int i = 0; i < startResult.friendsNames.Count && i < friendFlights.Count; i++)
		{
			friendFlights[i].SetName(startResult.friendsLevel[i], startResult.friendsNames[i]);
			friendFlights[i].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// No monster to move: only the 3D fade follows the phase.
	/// </summary>
	protected override void PlayPhaseMove()
	{
		fadePanel3D.SetActive(combatStat.GetCurrentPhase() == Phase.DEFENCE);
	}

	// One boss only: nothing to defeat and bring on.
	protected override void ProcessDefeatMonster()
	{
	}

	protected override void ProcessNextEnemyWait()
	{
	}

	protected override void ProcessNextEnemy()
	{
	}

	/// <summary>
	/// Reports the damage, then shows it with the player's damage saved before this fight.
	/// </summary>
	protected override IEnumerator ProcessStageResult()
	{
		SetButtonsEnable(false);
		padTouchPossible = false;

		yield return StartCoroutine(CallRaidEndApi());
		yield return new WaitForSeconds(1.0f);

		gameObject.GetComponent<AudioSource>().Stop();
		stageStatus = StageStatus.FINISH;
		fadePanel.SetActive(true);
		raidResultPanel.SetDamage(GetDamage(), startResult.playerRaidHistory.raidDamage);
	}

	// Decks change only in the essence dungeon.
	public override void ChangeDeck(DeckType type)
	{
	}
}
