using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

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
	private bool monsterLive;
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
		resumeCountSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_22");
		timeBonusSound = (AudioClip)Resources.Load("Sound/Common/se_icon");
		LoadBundle();
		LoadSound();

		padEffectManager.Init(this);
		integrity = new CombatIntegrity();
		integrity.Init();

		skillOpt = new List<string>(3);
		startMessage.SetActive(false);
		originComboLabelColor = comboLabel.color;
		padDisplayPanel.SetActive(true);

		while (!ingamePanel.sceneManagerLoaded || !ingamePanel.panelInit)
		{
			yield return null;
		}

		yield return StartCoroutine(CallRaidStartApi());

		if (startResult == null)
		{
			ingamePanel.SceneManager.ResetPanelHistory();
			ingamePanel.SceneManager.GoBack();
			yield break;
		}

		combatSkills.Add(null);
		combatSkills.Add(null);
		combatSkills.Add(null);

		combatResult = new CombatResult();
		combatResult.Init(integrity);
		player = SessionUtil.FindPlayer();
		oldPlayer = player;

		if (ingamePanel.SceneManager.Inventory == null)
		{
			yield return StartCoroutine(ingamePanel.SceneManager.LoadInventory());
		}
		SetDeck(ingamePanel.stageParam.deckType);
		enemyCombatStat = new EnemyCombatStat(integrity, startResult.raidEnemy, Zenrilin.Model.PlayType.INGAME_COMBAT, startResult.raidRunningStatus);
		startHp = enemyCombatStat.GetCurrentHp(integrity);
		// The raid boss fights with its raid phases.
		startResult.raidEnemy.monsterPhaseDatas = startResult.raidEnemy.raidMonsterPhaseData;
		combatStat = new CombatStat(startResult.raidEnemy, this);
		combatStat.GetCombat().SetPadIndex();

		defenceCutSound = (AudioClip)Resources.Load("Sound/CombatSE/se_defence_cut");
		if (configBGM)
		{
			gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Raid/raid_ingame_bgm");
			gameObject.GetComponent<AudioSource>().loop = true;
			gameObject.GetComponent<AudioSource>().volume = 0.5f;
			gameObject.GetComponent<AudioSource>().Play();
		}

		SetButtonsEnable(false);
		playerHpBar.sliderValue = 0;
		enemyHpBar.sliderValue = 0;
		comboBonusSlider.sliderValue = 0;

		loadEnd = true;

		InitPadRadius();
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

		for (int i = 0; i < playerMonster.Count; i++)
		{
			Monster monster = playerDecks.Find(m => m.GetSlotNumber(deckType) == i + 1);
			playerMonster[i].gameObject.SetActive(monster != null);
			if (monster != null)
			{
				playerMonster[i].Monster = monster;
			}

			if (monster != null && monster.combatSkill != null)
			{
				AddSkillByNum(monster.combatSkill, i);
			}
			else
			{
				combatSkills[i] = new NoneSkill();
				combatSkills[i].Init(this, new CombatSkill(), i);
			}
			skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
		}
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
		switch (stageStatus)
		{
		case StageStatus.LOADING: ProcessLoading(); break;
		case StageStatus.INIT_STAGE: ProcessInitStage(); break;
		case StageStatus.THROW_BAIT: ProcessThrowBait(); break;
		case StageStatus.INIT_ENEMY: ProcessInitEnemy(); break;
		case StageStatus.PHASE: ProcessPhase(); break;
		case StageStatus.PHASE_END_WAIT: ProcessPhaseEndWait(); break;
		case StageStatus.PHASE_CHANGE: ProcessPhaseChange(); break;
		case StageStatus.SHOW_SKILL_EFFECT: ProcessShowSkillEffect(); break;
		case StageStatus.DEFEAT_MONSTER: ProcessDefeatMonster(); break;
		case StageStatus.NEXT_ENEMY: ProcessNextEnemy(); break;
		case StageStatus.NEXT_ENEMY_WAIT: ProcessNextEnemyWait(); break;
		case StageStatus.FINISH: ProcessFinish(); break;
		case StageStatus.RESUME_WAIT_COUNTDOWN: ProcessResumeCountDown(); break;
		}

		if (IsCombatPhase() && !wasCallCoroutineStageResult)
		{
			float timeFactor = 1f;
			for (int i = 0; i < skillOpt.Count; i++)
			{
				if (skillOpt[i] == "TimeBoost")
				{
					for (int j = 0; j < combatSkills.Count; j++)
					{
						if (combatSkills[j].GetIconSpriteName() == "skill_icon_20")
						{
							timeFactor = 2f - (float)combatSkills[j].combatSkill.buffEffectStat;
							break;
						}
					}
					break;
				}
				if (skillOpt[i] == "TimeBreak")
				{
					for (int j = 0; j < combatSkills.Count; j++)
					{
						if ((combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_21") || combatSkills[j].GetIconSpriteName() == "skill_icon_45")
						{
							timeFactor = 2f - (float)combatSkills[j].combatSkill.buffEffectStat;
							break;
						}
					}
					break;
				}
			}

			combatResult.AddRealCombatTime(Time.deltaTime * timeFactor);
			padTouchPossible = true;

			if (!timeStop)
			{
				if (combatTime > 0)
				{
					combatTime -= Time.deltaTime * timeFactor;
				}
				else
				{
					bonusTime -= Time.deltaTime * timeFactor;
				}
			}

			if (Mathf.CeilToInt(combatTime) != combatTimeInt)
			{
				combatTimeInt = Mathf.CeilToInt(combatTime);
				combatTimeLabel.text = combatTimeInt.ToString();
				if (combatTimeInt == 0 && bonusTimeInt > 0)
				{
					combatTimeLabel.text = bonusTimeInt.ToString();
					TimeBonusSetting(true, true);
				}
				if (combatTimeInt < 8)
				{
					if (configSFX)
					{
						timeWarnSound.Play();
					}
					timeWarningSprite.GetComponent<WarningScript>().WarningLoop(5f);
				}
			}

			if (combatTimeInt == 0 && Mathf.CeilToInt(bonusTime) != bonusTimeInt)
			{
				bonusTimeInt = Mathf.CeilToInt(bonusTime);
				timeBonusSlider.sliderValue = bonusTimeInt / 5.0f;
				combatTimeLabel.text = bonusTimeInt.ToString();
				combatTimeLabel.gameObject.GetComponent<TweenScale>().Reset();
				combatTimeLabel.gameObject.GetComponent<TweenScale>().Play(true);
				if (configSFX)
				{
					AudioSource.PlayClipAtPoint(timeBonusSound, transform.position);
				}
			}

			if (combatTimeInt == 0 && bonusTimeInt == 0)
			{
				combatStat.EndCombat();
				ResetSkill(false);
				SetButtonsEnable(false);
				padTouchPossible = false;
				for (int i = 0; i < skillOpt.Count; i++)
				{
					if (skillOpt[i] == "Revive")
					{
						ReleaseSkillOption("Revive");
						playerBuffIconPanel.GetComponent<BuffIconManager>().SendMessage("ResetBuffIcon", "skill_icon_32");
						return;
					}
				}
				timeWarningSprite.GetComponent<WarningScript>().StopWarning();
				stageStatus = StageStatus.NONE;
				if (configSFX)
				{
					AudioSource.PlayClipAtPoint(HitSound[3], transform.position);
				}
				fadePanel3D.SetActive(true);
				ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("TIME OVER", true);

				wasCallCoroutineStageResult = true;
				StartCoroutine(ProcessStageResult());
			}
		}

		if (IsCombatPhase())
		{
			playerBuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
			playerDebuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
			enemyBuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);
			enemyDebuffIconPanel.GetComponent<BuffIconManager>().DecreaseBuffIconTime(Time.deltaTime);

			ProcessPassiveActiveTimer();

			foreach (GameObject skill in skillButtons)
			{
				skill.GetComponent<SkillButtonScript>().DecreaseCoolTime(Time.deltaTime);
			}
		}
		else
		{
			foreach (GameObject skill in skillButtons)
			{
				skill.GetComponent<SkillButtonScript>().DisableButton();
			}
		}

		TouchCheck();
	}

	protected override void ProcessLoading()
	{
		if (loadEnd)
		{
			if (loadingFadeSprite.alpha <= 0.1f)
			{
				loadingPanel.SetActive(false);
				topPanel.SetActive(true);
				bottomPanel.SetActive(true);
				stageStatus = StageStatus.INIT_STAGE;
			}
			loadingFadeSprite.alpha -= Time.deltaTime * 2.0f;
		}
	}

	protected override void ProcessInitStage()
	{
		if (HpBarSlidingWait == false)
		{
			playerHpBar.sliderValue = Mathf.Min(playerHpBar.sliderValue + Time.deltaTime, 1.0f);
			if (playerHpBar.sliderValue == 1.0f)
			{
				ShowPlayerHpLabel();
				stageStatus = StageStatus.THROW_BAIT;
			}
		}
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

	protected override void ProcessInitEnemy()
	{
		if (isMonsterPop)
		{
			enemyHpBar.sliderValue = Mathf.Min(enemyHpBar.sliderValue + Time.deltaTime, 1.0f);
			if (enemyHpBar.sliderValue == 1.0f)
			{
				ShowEnemyHpLabel();
				stageStatus = StageStatus.NONE;
				StartCoroutine(StageBegin(0.0f));
				combatResult.SetMaxCombatTime(combatStat.GetCombatTime());
			}
		}
	}

	protected override void ProcessPhase()
	{
		if (phaseTime > 0)
		{
			float anotherTimeDown = 0f;

			if (ticInterval > 0)
			{
				ticInterval -= Time.deltaTime;
			}
			else if (!timeStop)
			{
				combatStat.GetCombat().Tic();
				ticInterval = combatStat.GetCombat().GetTicInterval() - Time.deltaTime;

				if (combatStat.GetCombat() is CombatPattern && skillOpt.Contains("FastPad"))
				{
					for (int j = 0; j < combatSkills.Count; j++)
					{
						if (combatSkills[j].GetIconSpriteName() == "skill_icon_29" && combatSkills[j].IsActive())
						{
							anotherTimeDown += (((float)combatSkills[j].combatSkill.buffEffectStat * 5 + 5) * 0.01f);
						}
					}
				}
			}

			if (!timeStop)
			{
				phaseTime -= Time.deltaTime + anotherTimeDown;
			}

			float appearRate = Mathf.Min(1 - phaseTime / combatStat.GetPhaseTime() + 0.2f, 1);
			if (amoebaPopCount < combatStat.GetCombat().GetMaxSpecialPad3PopCount())
			{
				amoebaAppearRate = appearRate;
			}
			if (movingPadPopCount < combatStat.GetCombat().GetMaxSpecialPad5PopCount())
			{
				movingPadAppearRate = appearRate;
			}
		}
		else
		{
			stageStatus = StageStatus.PHASE_END_WAIT;
		}
	}

	protected override void ProcessPhaseEndWait()
	{
		if (combatStat.GetCombat().IsExistActivatePad() == false)
		{
			phaseInterval = 0;

			combatStat.PhaseChange();
			if (combatStat.GetBeforePhase() != combatStat.GetCurrentPhase())
			{
				phaseInterval = 1.0f;
				phaseChangeSoundEffect.CheckSoundEffect();
				phaseChangeSoundEffect.Init(configSFX, combatStat.GetCurrentPhase());

				if (combatStat.GetCurrentPhase() == Phase.DEFENCE)
				{
					for (int i = 0; i < 3; i++)
					{
						if (combatSkills[i].IsActive() && combatSkills[i] is Berserker)
						{
							combatSkills[i].DeActivate();
						}
					}
					if (configSFX)
					{
						AudioSource.PlayClipAtPoint(defenceCutSound, gameObject.transform.position);
					}
				}
			}

			stageStatus = StageStatus.PHASE_CHANGE;
		}
	}

	protected override void ProcessPhaseChange()
	{
		if (phaseInterval >= 0)
		{
			phaseInterval -= Time.deltaTime;
			padTouchPossible = false;
		}
		else
		{
			fadePanel3D.SetActive(combatStat.GetCurrentPhase() == Phase.DEFENCE);
			phaseTime = combatStat.GetPhaseTime();
			ticInterval = 0;
			stageStatus = StageStatus.PHASE;
		}
	}

	// One boss only: nothing to defeat and bring on.
	protected override void ProcessDefeatMonster() {}
	protected override void ProcessNextEnemyWait() {}
	protected override void ProcessNextEnemy() {}

	private IEnumerator StageBegin(float delayTime)
	{
		phaseChangeSoundEffect.Init(configSFX, combatStat.GetCurrentPhase());

		padTouchPossible = false;
		startTime = 1.0f;
		yield return new WaitForSeconds(delayTime);
		while (isPause)
		{
			yield return null;
		}

		SetButtonsEnable(false);
		combatTime = combatStat.GetCombatTime();
		combatTimeInt = Mathf.CeilToInt(combatTime);
		combatTimeLabel.text = combatTimeInt.ToString();
		TimeBonusSetting(false, false);
		timeWarningSprite.GetComponent<WarningScript>().StopWarning();

		startMessage.SetActive(true);
		fadePanel3D.SetActive(combatStat.GetCurrentPhase() == Phase.DEFENCE);
		if (configSFX)
		{
			AudioSource.PlayClipAtPoint(startFightSound, gameObject.transform.position);
		}

		yield return new WaitForSeconds(startTime);
		while (isPause)
		{
			yield return null;
		}
		startMessage.SetActive(false);
		fadePanelForSkill.SetActive(false);

		winning = false;
		phaseTime = combatStat.GetPhaseTime();
		padTouchPossible = true;
		ticInterval = 0;
		stageStatus = StageStatus.PHASE;
		wasCallCoroutineStageResult = false;
		SetButtonsEnable(true);
		monsterLive = true;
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

	// No retry, tutorial or defeat countdown here: the result panel ends the run.
	protected override void ProcessFinish() {}
	protected override void ProcessRetryWait() {}
	protected override void ProcessTutorial() {}
	protected override void ProcessFail() {}
	protected override void ProcessFailWait() {}

	public override void DamageToPlayer(bool isCritical, float damagePercent)
	{
		int receiveDamage = Mathf.RoundToInt(UnityEngine.Random.Range(enemyCombatStat.GetAttackPower() * 0.9f, enemyCombatStat.GetAttackPower() * 1.1f));
		receiveDamage = Mathf.RoundToInt(receiveDamage * damagePercent);
		if (isCritical)
		{
			receiveDamage = Mathf.RoundToInt(receiveDamage + receiveDamage * enemyCombatStat.GetCriticalFactor());
		}
		DamageToPlayer(receiveDamage);
	}

	public override void DamageToPlayer(int damage)
	{
		if (wasCallCoroutineStageResult == false)
		{
			playerHpBarHighLight.Warning();

			int receiveDamage = damage;
			if (skillOpt.Contains("Invincibility"))
			{
				for (int j = 0; j < 3; j++)
				{
					if (combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_15" || combatSkills[j].GetIconSpriteName() == "skill_icon_46")
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", combatSkills[j].GetIconSpriteName());
						receiveDamage = 0;
						playerHpBarHighLight.WarningInvincibility();
						break;
					}
				}
			}
			playerCombatStat.ModifyHp(integrity, receiveDamage * -1);
			ShowPlayerHpLabel();

			if (playerCombatStat.GetCurrentHp(integrity) == 0)
			{
				PlayerDead();
			}
		}
	}

	protected override void PlayerDead()
	{
		if (wasCallCoroutineStageResult == false)
		{
			wasCallCoroutineStageResult = true;

			combatStat.EndCombat();
			stageStatus = StageStatus.NONE;
			ResetSkill(false);
			SetButtonsEnable(false);
			padTouchPossible = false;

			if (reviveUsed == false && skillOpt.Contains("Revive"))
			{
				for (int j = 0; j < 3; j++)
				{
					if (combatSkills[j].GetIconSpriteName() == "skill_icon_32")
					{
						reviveUsed = true;
						ButtonUsedMark("skill_icon_32");

						combatSkills[j].PlayPreEffect();
						ReleaseSkillOption("Revive");
						int revivedHp = (int)(GetPlayerCombatStat().GetMaxHp() * combatSkills[j].combatSkill.buffEffectStat);
						GetPlayerCombatStat().SetCurrentHp(integrity, revivedHp);
						playerHpBar.sliderValue = 1;
						ShowPlayerHpLabel();
						playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + revivedHp.ToString());
						foreach (Pad pad in padsList)
						{
							pad.Init();
						}
						combatStat.PhaseChange();
						StartCoroutine(StageBegin(1.0f));
						playerBuffIconPanel.GetComponent<BuffIconManager>().SendMessage("ResetBuffIcon", "skill_icon_32");
						return;
					}
				}
			}
			if (configSFX)
			{
				AudioSource.PlayClipAtPoint(HitSound[3], transform.position);
			}

			fadePanel3D.SetActive(true);
			ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("GAME OVER", true);

			StartCoroutine(ProcessStageResult());
		}
	}

	public override void DamageToEnemy(bool isCritical)
	{
		if (wasCallCoroutineStageResult == false && (int)combatStat.GetCurrentPhase() == (int)Phase.OFFENCE)
		{
			foreach (string icon in new string[] { "skill_icon_19", "skill_icon_39", "skill_icon_03", "skill_icon_36" })
			{
				if (skillOpt.Contains(icon))
				{
					playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", icon);
				}
			}
		}

		int damage = Mathf.RoundToInt(UnityEngine.Random.Range(playerCombatStat.GetAttackPower() * 0.9f, playerCombatStat.GetAttackPower() * 1.1f));
		if (isCritical)
		{
			damage = Mathf.RoundToInt(damage + damage * playerCombatStat.GetCriticalFactor());
		}
		DamageToEnemy(damage, isCritical, true);
	}

	public override void DamageToEnemy(int damage)
	{
		DamageToEnemy(damage, false, true);
	}

	public override void DamageToEnemyNoEffect(int damage)
	{
		DamageToEnemy(damage, false, false);
	}

	/// <summary>
	/// A monster under Invincibility takes 0; the effect flag adds the hit animation, sound and
	/// damage label.
	/// </summary>
	private void DamageToEnemy(int damage, bool isCritical, bool effect)
	{
		if (wasCallCoroutineStageResult == false)
		{
			if (monsterSkillOpt.Contains("Invincibility"))
			{
				damage = 0;
				enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
			}
			enemyCombatStat.ModifyHp(integrity, damage * -1);

			if (effect)
			{
				enemyHpBarHighLight.Warning();
				monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
				monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
				monsterMoveManager.Shaking();
				if (configSFX)
				{
					AudioSource.PlayClipAtPoint(audioClipMonsterHit, gameObject.transform.position);
				}
				CreateMonsterDamageLabel(damage, isCritical, true);
			}

			ShowEnemyHpLabel();
			MonsterDead();
		}
	}

	/// <summary>
	/// The boss's HP reaching 0 ends the fight as a win.
	/// </summary>
	protected override void MonsterDead()
	{
		if (monsterLive && enemyCombatStat.GetCurrentHp(integrity) == 0)
		{
			monsterLive = false;
			if (configSFX)
			{
				AudioSource.PlayClipAtPoint(ComboSound[1], transform.position);
			}

			timeWarningSprite.GetComponent<WarningScript>().StopWarning();
			combatStat.EndCombat();
			ResetSkill(false);
			SetButtonsEnable(false);
			padTouchPossible = false;

			stageStatus = StageStatus.NONE;
			beforeStatus = StageStatus.NONE;
			wasCallCoroutineStageResult = true;
			winning = true;
			combatResult.Win();
			StartCoroutine(ProcessStageResult());
		}
	}

	public override void SetItemOption(string opt)
	{
		if (itemOpt.Count < 4)
		{
			itemOpt.Add(opt);
		}
	}

	public override void ReleaseItemOption(string opt)
	{
		itemOpt.Remove(opt);
	}

	public override void SetMaxComboToResult()
	{
		combatResult.SetMaxComboCount(comboCount);
	}

	// Decks change only in the essence dungeon.
	public override void ChangeDeck(DeckType type) {}

	public override void TutorialDamageToPlayer(int val) {}
	public override void TutorialDamageToEnemy(int val) {}

	public override void Pause()
	{
		if (wasCallCoroutineStageResult == false)
		{
			isPause = true;
			pauseButton.SetActive(false);
			SetButtonsEnable(false);
			padTouchPossible = false;
			resumeWaitCountDown.SetActive(false);

			if (stageStatus != StageStatus.RESUME_WAIT_COUNTDOWN)
			{
				if (stageStatus == StageStatus.SHOW_SKILL_EFFECT)
				{
					secondBeforeStatus = beforeStatus;
				}
				else
				{
					combatStat.GetCombat().ChangePadStatusToNone();
				}
				beforeStatus = stageStatus;
			}
			stageStatus = StageStatus.PAUSE;

			fadePanel.SetActive(true);
			pausePanel.SetActive(true);
			camera3D.GetComponent<CameraShake>().Pause();
			SetAnimationsPaused(true);
		}
	}

	public override void Resume()
	{
		resumeWaitCount = 3;
		resumeWaitTime = RESUME_WAIT_TIME;
		resumeWaitCountDown.SetActive(true);
		if (configSFX)
		{
			AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
		}
		resumeWaitCountDown.GetComponentInChildren<UILabel>().text = resumeWaitCount.ToString();
		pauseButton.SetActive(true);
		fadePanel.SetActive(false);
		pausePanel.SetActive(false);

		stageStatus = StageStatus.RESUME_WAIT_COUNTDOWN;
	}

	/// <summary>
	/// Counts 3, 2, 1, GO over RESUME_WAIT_TIME, then returns to the status saved by Pause.
	/// </summary>
	protected override void ProcessResumeCountDown()
	{
		if (resumeWaitTime > 0)
		{
			if ((resumeWaitCount == 3 && resumeWaitTime < 2.1f) || (resumeWaitCount == 2 && resumeWaitTime < 1.4f) || (resumeWaitCount == 1 && resumeWaitTime < 0.7f))
			{
				resumeWaitCount--;
				resumeWaitCountDown.GetComponentInChildren<UILabel>().text = resumeWaitCount > 0 ? resumeWaitCount.ToString() : "GO!";
				resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
				resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
				resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
				resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);
				if (configSFX)
				{
					AudioSource.PlayClipAtPoint(resumeWaitCount > 0 ? resumeCountSound : ComboSound[1], transform.position);
				}
			}
			resumeWaitTime -= Time.deltaTime;
		}
		else
		{
			resumeWaitCountDown.SetActive(false);
			isPause = false;
			padTouchPossible = true;

			if (beforeStatus != StageStatus.SHOW_SKILL_EFFECT)
			{
				combatStat.GetCombat().ChangePadStatusToBefore();
			}
			stageStatus = beforeStatus;
			SetButtonsEnable(true);
			camera3D.GetComponent<CameraShake>().Resume();
			SetAnimationsPaused(false);
		}
	}

	/// <summary>
	/// Freezes or restarts skill buttons, the monster, missiles, pads and looping skill sounds.
	/// </summary>
	private void SetAnimationsPaused(bool pause)
	{
		foreach (GameObject item in skillButtons)
		{
			item.GetComponent<SkillButtonScript>().pause = pause;
		}
		monsterMoveManager.pause = pause;

		foreach (GameObject missile in monsterMoveManager.monsterMissileList)
		{
			if (pause)
			{
				missile.GetComponent<MonsterMissile>().Pause();
				missile.GetComponent<ParticleSystem>().Pause();
			}
			else
			{
				missile.GetComponent<MonsterMissile>().Resume();
				missile.GetComponent<ParticleSystem>().Play();
			}
		}
		foreach (GameObject missileAni in monsterMoveManager.missileBreakAnimators)
		{
			if (missileAni.activeSelf)
			{
				if (pause)
				{
					missileAni.GetComponent<MissileBreakAnimator>().Pause();
				}
				else
				{
					missileAni.GetComponent<MissileBreakAnimator>().Resume();
				}
			}
		}
		foreach (GameObject playerMissile in monsterMoveManager.playerMissileList)
		{
			if (playerMissile.activeSelf)
			{
				if (pause)
				{
					playerMissile.GetComponent<PlayerMissile>().Pause();
					playerMissile.GetComponent<ParticleSystem>().Pause();
				}
				else
				{
					playerMissile.GetComponent<PlayerMissile>().Resume();
					playerMissile.GetComponent<ParticleSystem>().Play();
				}
			}
		}
		foreach (Pad pad in padsList)
		{
			if (pause)
			{
				pad.Pause();
			}
			else
			{
				pad.Resume();
			}
		}

		if (configSFX)
		{
			for (int i = 0; i < combatSkills.Count; i++)
			{
				if (combatSkills[i].IsActive() && combatSkills[i].skillSoundSource != null && combatSkills[i].skillSoundSource.loop)
				{
					if (pause)
					{
						combatSkills[i].skillSoundSource.Stop();
					}
					else
					{
						combatSkills[i].skillSoundSource.Play();
					}
				}
			}
		}
	}

	/// <summary>
	/// Leaves for the raid lobby, from the pause panel or the result panel.
	/// </summary>
	public override void PauseExit()
	{
		combatResult.giveUp = stageStatus != StageStatus.FINISH;
		ingamePanel.SceneManager.ResetPanelHistory();
		ingamePanel.SceneManager.GoBack(combatResult);
	}

	private void OnDestroy()
	{
		if (bundleSkill != null)
		{
			bundleSkill.Unload(true);
		}
	}
}
