/*
 * Runs one stage of the combat scene as a state machine that advances each frame. Start loads
 * asset bundles and sounds, asks the server to begin a normal or tower stage, and builds player
 * and enemy stats, skills and elixir items; a tutorial path replaces this with scripted
 * CombatTutorial steps. Update then dispatches on stageStatus through loading, bait throw, enemy
 * entry, combat phases, defeat, next enemy, pause countdown, failure and finish. Damage methods
 * change HP through the shared integrity object and call MonsterDead or PlayerDead, which start
 * ProcessStageResult once, guarded by wasCallCoroutineStageResult. Retry continues the current
 * enemy, while ReStage and ReStageStartSetting reset state and request a new stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Support;
using Zenrilin.Util;

public class IngameManager : CombatPlayManager
{
		private const int TIMER_NOT_SET = -99999;

		// ==================== Inspector ====================
		public GameObject			expEventLabel;
		public GameObject			expEventLabelToFail;
		/// <summary>
		/// Shown when ReStage returns a non-tower stage to the ready panel. While it is active, the
		/// fail countdown in ProcessFail does not swap the retry button for the restage button when
		/// it reaches zero.
		/// </summary>
		public GameObject			deckSettingButton;

		// ==================== Local variables =============================

		int					tutorialStep;
		/// <summary>
		/// Toggled by CheatShowLog; while true and stage init is done, Update writes ShowDebugData
		/// into monsterDataLabel every frame.
		/// </summary>
		bool				showLog = false;

		/// <summary>
		/// Gate for ShowGainMonster: when a gem is awarded the captured cards stay hidden until
		/// GemAniPassed sets this, and with no gem it is set directly. ReStageStartSetting clears
		/// it for the next stage.
		/// </summary>
		bool gemAniPassed = false;

		// ==================== Label & Sprites & Slider =============================

		public UILabel		monsterDataLabel;

		// Exp Slider
		public UILabel		expLabel;
		/// <summary>
		/// Result-panel exp widgets: SetResultLabel first fills them with the pre-battle values
		/// read from oldPlayer, then ProcessFinish animates them toward the values of the freshly
		/// fetched player.
		/// </summary>
		public UILabel		levelLabel;
		public UILabel		expProgressLabel;
		public UISlider		expProgressBar;

		// LevelUp
		public GameObject	levelUpPanel;
		public UILabel		newLevelLabel;
		public UIGrid		levelUpInfoTextGrid;
		public UIGrid		levelUpInfoNumGrid;
		/// <summary>
		/// levelUpInfoText and levelUpInfoNum are parallel lists indexed by stat: 0 base HP, 1 max
		/// deck cost, 2 max friends, 3 a row that ShowLevelUp always shows. Each pair is shown or
		/// hidden together.
		/// </summary>
		public List<UILabel>	levelUpInfoText;
		public List<UILabel>	levelUpInfoNum;

		// CaptureMonsterPanel
		public GameObject		captureMonsterPanel;
		public GameObject		captureMonsterParent;
		public GameObject		captureMonsterGem;
		Vector3					originCaptureMonsterDragPanelPos;

		/// <summary>
		/// One card per award slot; ShowGainMonster fills card i from stageEndResult.monsters[i],
		/// and CaptureCard1Click to CaptureCard3Click read indices 0, 1 and 2.
		/// </summary>
		public List<MonsterCard> captureMonsterCard;
		/// <summary>
		/// Target marks over the result cards. NewLabelActivate shows mark i when enemy i is unique
		/// on an uncleared stage whose qualify type is 0; ReStageStartSetting hides the first
		/// three.
		/// </summary>
		public List<GameObject>	targetMark;
		public UIDraggablePanel captureMonsterDragPanel;
		public GameObject		captureMonsterExpPanel;
		public GameObject		captuerMonsterBottom;
		/// <summary>
		/// Both end buttons stay disabled from Start and restage until SumScoreShowEnd enables them
		/// once the score count finishes; MoveStage disables them again before leaving.
		/// </summary>
		public UIImageButton	combatEndConfirmButton;
		public UIImageButton	combatEndReStageButton;

		/// <summary>
		/// Map-piece reward shown by ExpShowEnd for uncleared WIN_COUNT stages; the sprite name
		/// encodes the required wins and the next cleared count.
		/// </summary>
		public GameObject		mapPieces;
		public UISprite			mapPiecesSprite;

		// Gather Monster InfoPopup
		public GameObject		captureMonsterInfoPanel;
		/// <summary>
		/// Info popup card for a captured monster; the CaptureCard click handlers fill it and
		/// CaptureMonsterInfoOff hides it.
		/// </summary>
		public GameObject		captureMonsterInfoCard;

		/// <summary>
		/// Deck and elixir selection used for restarting. OnClickGoIngame reads deck type, elixir
		/// choices and prices from it, ReStage checks its stage possibleCombat, and the smart
		/// advice close callback avoids acting while it is visible.
		/// </summary>
		public CombatDeckSelectPanel stageReadyDeckSelectPanel;

		/// <summary>
		/// Pause-panel list of defeated enemies; ProcessDefeatMonster fills card turn - 1 and
		/// shifts this grid left to keep the row centred.
		/// </summary>
		public GameObject		pausePanelMonsterGrid;
		public MonsterCard[]	pauseMonsterCard;

		/// <summary>
		/// Set once ProcessStageResult confirms a clear and cleared at the end of
		/// ReStageStartSetting; OnApplicationPause does not auto-pause while it is set.
		/// </summary>
		private bool			isCombatEnd;

		// FailPanel
		public GameObject		failPanel;
		/// <summary>
		/// Fail-panel cards, one per turn. The current enemy's card is filled when the stage
		/// starts, the next enemy's card at each defeat, and ReStageStartSetting hides all of them.
		/// </summary>
		public MonsterCard[]	failMonsterCard;
		/// <summary>
		/// Highlight objects parallel to failMonsterCard; FailMonsterFocusOn keeps only the given
		/// index active, so the list must have an entry for every turn index used.
		/// </summary>
		public List<GameObject> failMonsterFocus;
		public GameObject		failPanelMonsterGrid;

		/// <summary>
		/// Exp summary shown over the fail panel when the player leaves after beating at least one
		/// enemy (turn &gt; 1); ReStageExit, BeforeStageExit and FailExit fill it the same way.
		/// </summary>
		public GameObject		failExpPanel;
		public UILabel			failMidLineLabel;
		public UILabel			failExpLabel;
		public UILabel			failExpLevelLabel;
		public UILabel			failExpProgressLabel;
		public UISlider			failExpProgressBar;
		public UIImageButton	failExitButton;
		public UIImageButton	retryButton;
		public GameObject		reStageButton;
		public GameObject		beforeStageButton;
		public UILabel			retryNepLabel;
		/// <summary>
		/// True while a NEP charge popup opened from the fail panel is up; ProcessFail stops the
		/// retry countdown while it is set, and NepPopupOk or NepPopupCancel clears it.
		/// </summary>
		bool isNepCharging = false;
		/// <summary>
		/// Same role for the tower re-hunt countdown in ProcessFinish; cleared by ReHuntNepPopupOk
		/// or ReHuntNepPopupCancel.
		/// </summary>
		bool isReHuntNepCharging = false;
		/// <summary>
		/// Set by FailExit so ProcessFail stops ticking the retry countdown after the player has
		/// chosen to leave.
		/// </summary>
		bool failExitClicked = false;
		/// <summary>
		/// Set by RetryPlay when the failed attempt already reported a level-up, so ProcessFinish
		/// and ExpShowEnd still show the level-up after a retry clears the stage.
		/// </summary>
		bool forceShowLevelup = false;

		/// <summary>
		/// Shown on entering a defence phase, either from ProcessPhaseEndWait or StageBegin; hidden
		/// by the phase change, the end of StageBegin's 1 s wait, DefenceCutSceneEnd or RetryPlay.
		/// </summary>
		public GameObject		defenceCutScenePanel;

		/// <summary>
		/// bgSet is the scrolling background root. bgSprite and bgSpriteOdd are the two alternating
		/// tile sets, which take the theme's _2 and _1 sprites respectively.
		/// </summary>
		public GameObject		bgSet;
		public UISprite[]		bgSprite;
		public UISprite[]		bgSpriteOdd;

		public GameObject		baitPanel;
		/// <summary>
		/// Bait icon that is animated during ProcessThrowBait; its sprite name is built from
		/// BaitNum in Start and ReStageStartSetting.
		/// </summary>
		public GameObject		baitObject;
		private Transform		originBaitTransform;
		public GameObject		baitHighlight;
		public GameObject		baitPumping;
		/// <summary>
		/// Captured in Start so ReStageStartSetting can put the pumping object back after its
		/// position tween has moved it.
		/// </summary>
		private Vector3			originBaitPumpingPosition;
		public GameObject		baitTextLabel;

		/// <summary>
		/// Smoke played when the bait lands; BaitAnimatorEnd is attached as its completion callback
		/// and hides it.
		/// </summary>
		public tk2dSpriteAnimator baitSmokeAnimator;

		/// <summary>
		/// Shown when a hard, non-tower stage reaches enemy entry; hidden again by
		/// ReStageStartSetting.
		/// </summary>
		public GameObject		hardSprite;

		// Retry Button
		public UILabel			retryCountLabel;

		// ReHunting Button
		public UILabel			reHuntingCountLabel;
		/// <summary>
		/// Both animators replay from frame 1 on each countdown tick of their button.
		/// </summary>
		public tk2dSpriteAnimator reHuntingBackAnimator;
		public tk2dSpriteAnimator retryBackAnimator;

		// ==================== Api_Results & Params =======================
		private StageStartResult stageStartResult = null;
		/// <summary>
		/// Result of the stage-end request, null until ProcessStageResult has waited for
		/// CallStageEndApi. The exit, retry and result handlers read its exp, level-up and record
		/// fields, so they must run after that point.
		/// </summary>
		private StageEndResult stageEndResult = null;
		/// <summary>
		/// Per-turn win flags: created once a stage-start result exists, MonsterDead sets
		/// result[turn - 1] to true, and the flags are hashed into the stage-end and calculate
		/// checksums.
		/// </summary>
		private StageResult stageResult = null;

		// Waiting Time for Monster Pop - Result Pair Send
		[NonSerialized]
		public bool				monsterPoped = false;

		// ==================== Monster 2D & Skill =======================

		// MonsterCard for defeat
		public MonsterCard		deadMonsterCard;

		// Init
		[NonSerialized]
		public float			firstCombatHelpInputDelay = 2.0f;
		[NonSerialized]
		public float			cameraAnimationTime = 4.0f;

		/// <summary>
		/// Bait sequence timers for ProcessThrowBait: wait 0.2 s, play the throw for 1.5 s, then
		/// pop the monster; both are put back to these values after each throw.
		/// </summary>
		float					throwBaitTime = 1.5f;
		float					throwBaitWaitTime = 0.2f;

		/// <summary>
		/// Fail countdown: retryTime drains in seconds and retryCount drops whenever the ceiling of
		/// retryTime falls below it, so 10.0 seconds give ten ticks one second apart. RetrySetting
		/// restores both values.
		/// </summary>
		int						retryCount = 10;
		float					retryTime = 10.0f;

		/// <summary>
		/// Tower re-hunt countdown driven by ProcessFinish in the same way as the retry countdown;
		/// ReHuntNepPopupOk restores both values.
		/// </summary>
		float					reHuntingTime = 10.00f;
		int						reHuntingCount = 10;

		/// <summary>
		/// Seconds ShowLevelUp keeps the level-up panel up before hiding it or letting the scene
		/// change.
		/// </summary>
		float					levelUpShowTime = 4.0f;
		/// <summary>
		/// One-based index of the enemy in play: enemies[turn - 1] is the current one. MonsterDead
		/// ends the stage when the enemy dies on turn 3, and ProcessDefeatMonster advances it
		/// otherwise.
		/// </summary>
		int						turn = 1;

		/// <summary>
		/// Base transform values captured in Start before any tinting, so unique (x1.4) and event
		/// (x1.1) scaling are applied from this base instead of compounding across enemies and
		/// restages.
		/// </summary>
		private Vector3			monsterOriginScale;
		private Quaternion		monsterOriginRotation;
		private Vector3			originMonsterDamageEffectScale;

		/// <summary>
		/// False once Start has built the combat state; ReStageStartSetting sets it true so
		/// ProcessInitStage rebuilds stats, skills and items for the new stage before filling the
		/// HP bar.
		/// </summary>
		bool					needStageInit;
	
		// ==================== New Label =======================
		public GameObject		resultPaperPanel;
		public GameObject		resultBottom;
		/// <summary>
		/// NEW badges, one per result card index; NewLabelActivate shows badge i from the matching
		/// newFlags entry, and ReStageStartSetting hides them all.
		/// </summary>
		public List<GameObject> newLabel;
		public UILabel			clearBonusScoreLabel;
		public UILabel			clearPadCountLabel;
		public UILabel			clearTimeLabel;
		public UILabel			comboBonusScoreLabel;
		public UILabel			failCountLabel;
		public UILabel			sumScoreLabel;
		public UILabel			timeBonusScoreLabel;
		public UILabel			padClearTimeAverageLabel;
		public UILabel			padClearPercentLabel;
		public UILabel			maxComboCountLabel;
		public UILabel			maxPadCountLabel;

		/// <summary>
		/// Set when NewLabelActivate finishes; ProcessFinish consumes it once to start the exp
		/// counting animation and then clears it.
		/// </summary>
		bool newLabelShowed = false;

		// ==================== Record Labels =======================

		public UILabel		bestCombatRecordLabel;
		/// <summary>
		/// Player's own best score on this stage; SetResultLabel shows the stored value and
		/// SumScoreShowEnd replaces it when this run beats it.
		/// </summary>
		public UILabel		bestPlayerCombatRecordLabel;

		/// <summary>
		/// Best-score flag and highlight, shown by SumScoreShowEnd when the score beats the
		/// player's record or no record exists.
		/// </summary>
		public GameObject        bestScoreFlag;
		public GameObject        bestScoreHighLigt;

		// ==================== Sounds ======================

		public AudioSource		expBarSound;
		/// <summary>
		/// Both clips, index 0 and 1, are played together when the bait lands.
		/// </summary>
		public List<AudioClip>	baitSound;
		public AudioClip		newLabelSound;
		public AudioClip		bestScoreSound;
		/// <summary>
		/// Card-pop clip chosen by rarity in PlayLargeCardPopSound: index 0 for rarity 3 or lower,
		/// index 1 above that.
		/// </summary>
		public List<AudioClip>	largeCardPop;

		// ==================== Cheat Option ===================
		public GameObject		cheatPanel;
		/// <summary>
		/// Shown in Pause and FirstCombatHelpPause only when killCheatCountLeft is above 4, hidden
		/// when the resume countdown ends.
		/// </summary>
		public GameObject		cheatButton;
		/// <summary>
		/// While true, Update does not decrease combatTime or bonusTime, so the round timer stands
		/// still.
		/// </summary>
		private bool			cheatTime = false;
		/// <summary>
		/// Debug invincibility flags: the player one zeroes or skips player damage, the enemy one
		/// zeroes enemy damage; each lock object is hidden while its flag is on.
		/// </summary>
		private bool			cheatPlayerInvincible = false;
		private bool			cheatEnemyInvincible = false;
		public GameObject		cheatPlayerInvincibleLock;
		public GameObject		cheatEnemyInvincibleLock;
		public GameObject		cheatTimeLock;
		/// <summary>
		/// Compared against 4 in Pause and FirstCombatHelpPause to decide whether the cheat button
		/// appears.
		/// </summary>
		int						killCheatCountLeft;
		/// <summary>
		/// Revive effect prefab from the skill bundle, instantiated at the pad panel by RetryPlay.
		/// </summary>
		public GameObject       retryReviveEffect;

		/// <summary>
		/// Set when the smart advice popup closes with the market-link choice. FailExpShowEnd waits
		/// while it is set, and when the app returns from background OnApplicationPause requests
		/// the reward and clears it from the popup's OK action.
		/// </summary>
		private bool reviewSASComback;

		/// <summary>
		/// Tower-only roulette of the stage's enemies; Start waits until rouletteShowEnd is set
		/// after showing it.
		/// </summary>
		public IngameRoulettePanel roulettePanel;

		/// <summary>
		/// Number of tower re-hunts taken, 0 on the first run. A non-zero count makes the begin
		/// request send the previous stagePlayNum, hides the re-hunt button and skips the tower
		/// background and NEW label setup.
		/// </summary>
		int towerRetryCount = 0;

		/// <summary>
		/// Start waits on this after showing the tower roulette; ReStageStartSetting sets it for a
		/// re-hunt and OnClickGoIngame clears it before a tower restart.
		/// </summary>
		public bool rouletteShowEnd = false;

		/// <summary>
		/// Re-hunt button for tower stages; Start shows it, ShowGainMonster hides it after the
		/// first re-hunt, and SumScoreShowEnd enables it.
		/// </summary>
		public GameObject		reHuntingButtonObject;
		public UIImageButton	reHuntingButton;

		/// <summary>
		/// Label of the confirm button: tower stages show the tower end text, other stages the
		/// normal confirm text.
		/// </summary>
		public UILabel endConfirmButtonLabel;
		public GameObject towerEndReHuntDesc;
		public ChampionShipRecord championshipRecord;

		/// <summary>
		/// Set by TowerReHuntingCostDelay after NEP has been taken, so the following ReStage call
		/// runs the reset branch instead of charging again.
		/// </summary>
		private bool rehuntingPass = false;

		// ==================== Initialize =======================
		private void Awake()
		{
				// Shows the loading panel before the first frame; ProcessLoading hides it once
				// loadEnd is set and its fade sprite has dropped to 0.1 alpha.
				loadingPanel.SetActive(true);
				ingamePanel.header.BackPanel.SetActive(false);
		}

		/// <summary>
		/// Loads the playerSkill and ingameMonster bundles, then takes the attack-power, revive,
		/// next-monster and baby-monster prefabs from them and instantiates the wind effects and
		/// the 2D monster. A null bundle is only logged; the loads below still run.
		/// </summary>
		protected override void LoadBundle()
		{
				bundleSkill = AssetBundleManager.getAssetBundle("playerSkill", true);
				if (bundleSkill == null)
				{
						UnityEngine.Debug.Log("skll bundle fail null null");
				}

				bundleMonster = AssetBundleManager.getAssetBundle("ingameMonster", true);
				if (bundleMonster == null)
				{
						UnityEngine.Debug.Log("ingame monster bundle fail null null");
				}

				monsterAPIncrease = (GameObject)bundleSkill.Load("AttackPowerIncrease", typeof(GameObject));
				retryReviveEffect = (GameObject)bundleSkill.Load("Revive", typeof(GameObject));
				nextMonsterPrefab = (GameObject)bundleMonster.Load("NextMonster", typeof(GameObject));
				babyMonsterPrefab = (GameObject)bundleMonster.Load("BabyMonster", typeof(GameObject));

				// Left and right wind effects at x -540 and 540, z 331; the right one uses a
				// negative x scale to mirror its prefab.
				windLeft = NGUITools.AddChild(center, (GameObject)bundleMonster.Load("WindLeft", typeof(GameObject)));
				windLeft.transform.localScale = new Vector3(100.0f, 100.0f, 1.0f);
				windLeft.transform.localPosition = new Vector3(-540.0f, 0.0f, 333 - 2.0f);
				windRight = NGUITools.AddChild(center, (GameObject)bundleMonster.Load("WindRight", typeof(GameObject)));
				windRight.transform.localScale = new Vector3(-100.0f, 100.0f, 1.0f);
				windRight.transform.localPosition = new Vector3(540.0f, 0.0f, 333 - 2.0f);

				monster2D = NGUITools.AddChild(monsterMoveManager.gameObject, (GameObject)bundleMonster.Load("Monster", typeof(GameObject)));
				// The 2D monster is parented under the monster movement manager at one tenth
				// scale; Start records this scale as the base for later unique or event scaling.
				monster2D.transform.localScale = new Vector3(0.10f, 0.10f, 0.10f);
		}

		/// <summary>
		/// Coroutine entry: loads assets, waits for the scene manager and panel, then either begins
		/// a server stage and builds the combat state or sets up the tutorial. It ends by wiring
		/// the smart advice close callback, pad radius and the gem button, which both paths need.
		/// </summary>
		IEnumerator Start()
		{
				resumeCountSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_22");
				timeBonusSound = (AudioClip)Resources.Load("Sound/Common/se_icon");
				LoadBundle();
				LoadSound();

				padEffectManager.Init(this);
				// One integrity object is passed to the HP reads and writes and to combatResult
				// below, so it must be created before any stats are built.
				integrity = new CombatIntegrity();
				integrity.Init();

				// Base transform recorded here, before any unique or event scaling has been
				// applied to the monster.
				monsterOriginScale = monster2D.transform.localScale;
				monsterOriginRotation = monster2D.transform.localRotation;
				originMonsterDamageEffectScale = monsterMoveManager.damageEffectAnimator.transform.localScale;

				skillOpt = new List<string>(3);
				startMessage.SetActive(false);
				combatEndConfirmButton.isEnabled = false;
				combatEndReStageButton.isEnabled = false;

				originComboLabelColor = comboLabel.color;

				padDisplayPanel.SetActive(true);

				// Holds until the ingame panel reports both the scene manager and its own init as
				// done; Start does nothing else before that.
				while (!ingamePanel.sceneManagerLoaded || !ingamePanel.panelInit)
				{
					yield return null;
				}

				if (!isTutorial)
				{
					// Tower stages send the tower begin request, mark every enemy unique, swap the
					// confirm and restage buttons for the re-hunt flow, and wait for the roulette
					// to finish.
					if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
					{
						yield return StartCoroutine("CallTowerStageBeginApi");

						// All tower enemies are treated as unique, which drives the gold tint,
						// boss icon and capture animation type later on.
						SetAllUniqueEnemy();

						reHuntingButtonObject.SetActive(true);
						combatEndReStageButton.gameObject.SetActive(false);
						endConfirmButtonLabel.text = Localization.Localize("TOWER_END_COMBAT");
						towerEndReHuntDesc.SetActive(true);
						reHuntingButton.isEnabled = false;

						roulettePanel.InitAndShow(stageStartResult.enemies);

						while (!rouletteShowEnd)
						{
							yield return null;
						}
					}
					else
					{
						yield return StartCoroutine("CallStageBeginApi");

						endConfirmButtonLabel.text = Localization.Localize("INGAME_END_CONFIRM");
						towerEndReHuntDesc.SetActive(false);
					}

					// One rage flag per HP threshold (75%, 60% and 50%) checked in MonsterDead, so
					// each rage fires at most once per enemy.
					enemyRageCheck = new List<bool>();
					enemyRageCheck.Add(false);
					enemyRageCheck.Add(false);
					enemyRageCheck.Add(false);

					// Three placeholder slots so skills can be written by index 0 to 2 below
					// instead of added.
					combatSkills.Add(null);
					combatSkills.Add(null);
					combatSkills.Add(null);

					combatResult = new CombatResult();
					combatResult.Init(integrity);
					// oldPlayer is later compared with newly fetched players to detect level, exp
					// and stat changes after the result.
					player = SessionUtil.FindPlayer();
					oldPlayer = player;

					// Loads the inventory on demand; the deck lookup below needs it.
					if (ingamePanel.SceneManager.Inventory == null)
					{
							yield return StartCoroutine(ingamePanel.SceneManager.LoadInventory());
					}
					playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(ingamePanel.stageParam.deckType);
					// A null start result means the begin request produced nothing; the else
					// branch records a give-up and leaves the scene.
					if (stageStartResult != null)
					{
							for (var i = 0; i < playerMonster.Count; i++)
							{
									// Deck slot numbers are one-based, so card i shows the monster
									// in slot i + 1; an empty slot leaves its card unchanged.
									Monster monster = playerDecks.Find(m => m.GetSlotNumber(ingamePanel.stageParam.deckType) == i + 1);
									if (monster != null)
									{
											playerMonster[i].Monster = monster;
											playerMonster[i].gameObject.SetActive(true);
									}
							}

							combatResult.themeNum = ingamePanel.stageParam.ThemeNum;
							combatResult.stageNum = ingamePanel.stageParam.StageNum;
							combatResult.hard = ingamePanel.stageParam.hard;
							// Marks the bait as used when the bait number is non-zero or has no
							// value.
							combatResult.baitUsed = ingamePanel.stageParam.BaitNum != 0 || ingamePanel.stageParam.BaitNum == null;
							combatResult.giveUp = false;

							playerCombatStat = new PlayerCombatStat(integrity, playerDecks, player, 0, 0);
							// The first enemy, index turn - 1 = 0, supplies the enemy stats and
							// the combat definition.
							enemyCombatStat = new EnemyCombatStat(integrity, stageStartResult.enemies[turn - 1], Zenrilin.Model.PlayType.INGAME_COMBAT, null);
							combatStat = new CombatStat(stageStartResult.enemies[turn - 1], this);
							combatStat.GetCombat().SetPadIndex();

							// Each filled slot with a combat skill is added by its zero-based slot
							// number; empty slots and skill-less monsters get a NoneSkill, so all
							// three entries are non-null for the loops over three skills
							// elsewhere.
							for (var i = 0; i < playerMonster.Count; i++)
							{
									Monster monster = playerDecks.Find(m => m.GetSlotNumber(ingamePanel.stageParam.deckType) == i + 1);

									if (monster != null)
									{
											if (monster.combatSkill != null)
											{
													AddSkillByNum(monster.combatSkill, monster.GetSlotNumber(ingamePanel.stageParam.deckType) - 1);
											}
											else
											{
													combatSkills[i] = new NoneSkill();
													combatSkills[i].Init(this, new CombatSkill(), i);
											}
									}
									else
									{
											combatSkills[i] = new NoneSkill();
											combatSkills[i].Init(this, new CombatSkill(), i);
									}
							}

							// Each chosen elixir becomes an item with skill number 1001 to 1004,
							// an ALL usable phase and init index 999. The time elixir here carries
							// a buffEffectStat of 0.20; the others carry 0.
							if (ingamePanel.stageParam.elixirPower)
							{
									itemList.Add(new AttackPowerItem());
									CombatSkill elixir = new CombatSkill();
									SetItemStat(elixir, itemList.Count - 1, 1001, "ITEM", "ALL", 0, 0, 0, 0, 0, 0, 0, 0, "ElixirPower");
									itemList[itemList.Count - 1].Init(this, elixir, 999);
							}
							if (ingamePanel.stageParam.elixirHp)
							{
									itemList.Add(new HPBoostItem());
									CombatSkill elixir = new CombatSkill();
									SetItemStat(elixir, itemList.Count - 1, 1002, "ITEM", "ALL", 0, 0, 0, 0, 0, 0, 0, 0, "ElixirHp");
									itemList[itemList.Count - 1].Init(this, elixir, 999);
							}
							if (ingamePanel.stageParam.elixirShield)
							{
									itemList.Add(new ShieldItem());
									CombatSkill elixir = new CombatSkill();
									SetItemStat(elixir, itemList.Count - 1, 1003, "ITEM", "ALL", 0, 0, 0, 0, 0, 0, 0, 0, "ElixirShield");
									itemList[itemList.Count - 1].Init(this, elixir, 999);
							}
							if (ingamePanel.stageParam.elixirTime)
							{
									itemList.Add(new TimeBoostItem());
									CombatSkill elixir = new CombatSkill();
									SetItemStat(elixir, itemList.Count - 1, 1004, "ITEM", "ALL", 0, 0, 0, 0, 0, 0.20f, 0, 0, "ElixirTime");
									itemList[itemList.Count - 1].Init(this, elixir, 999);
							}

							// Binds each skill button to its slot, so skillButtons must not be
							// longer than combatSkills.
							for (var i = 0; i < skillButtons.Count; i++)
							{
									skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
							}

							defenceCutSound = (AudioClip)Resources.Load("Sound/CombatSE/se_defence_cut");

							// Non-tower stages loop the theme track for their theme number, tower
							// stages the raid track, both at half volume and only when BGM is
							// enabled.
							if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
							{
									if (ingamePanel.stageParam.configBGM)
									{
											gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load(
											"Sound/CombatBGM/bgm_theme_" + ingamePanel.stageParam.ThemeNum);
											gameObject.GetComponent<AudioSource>().loop = true;
											gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
											gameObject.GetComponent<AudioSource>().Play();
									}
							}
							else
							{
									if (ingamePanel.stageParam.configBGM)
									{
											gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Raid/raid_ingame_bgm");
											gameObject.GetComponent<AudioSource>().loop = true;
											gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
											gameObject.GetComponent<AudioSource>().Play();
									}
							}

							// Buttons stay off and both HP bars start empty; ProcessInitStage and
							// ProcessInitEnemy fill them before combat starts.
							SetButtonsEnable(false);

							playerHpBar.sliderValue = 0;
							enemyHpBar.sliderValue = 0;

							failMonsterCard[turn - 1].Enemy = stageStartResult.enemies[turn -1];
							failMonsterCard[turn - 1].gameObject.SetActive(true);
							failMonsterCard[turn - 1].StatLabel.text = stageStartResult.enemies[turn - 1].monsterName;
							failMonsterCard[turn - 1].StatLabel.enabled = true;
							bool isAddX = false;
							// When the first enemy is unique and the stage awards a gem, the gem
							// icon is shown and the fail grid moves 76 units left to make room for
							// it.
							if (stageStartResult.enemies[turn - 1].unique && stageStartResult.gem != null)
							{
								isAddX = true;
								failGem.SetActive(true);
							}
							failPanelMonsterGrid.transform.localPosition = new Vector3(!isAddX ? 0 : -76, failPanelMonsterGrid.transform.localPosition.y, failPanelMonsterGrid.transform.localPosition.z);
							failPanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;
							FailMonsterFocusOn(turn - 1);

							// Placeholder HP text shown until the bars finish filling and the real
							// labels are set.
							playerHpLabel.text = "0,000";
							enemyHpLabel.text = "0,000";

							// Tells ProcessInitStage that the combat state is already built for
							// this first run.
							needStageInit = false;
					}
					else
					{
							Debug.Log("NULL stageStartResult");
							combatResult.themeNum = ingamePanel.stageParam.stage.themeNum;
							combatResult.stageNum = ingamePanel.stageParam.stage.stageNum;
							combatResult.hard = ingamePanel.stageParam.hard;
							combatResult.baitUsed = ingamePanel.stageParam.BaitNum != 0 || ingamePanel.stageParam.BaitNum == null;
							combatResult.giveUp = true;

							ingamePanel.SceneManager.ResetPanelHistory();
							ingamePanel.SceneManager.GoBack(combatResult);
					}

					// Only normal dungeons get the themed background and the bait; other dungeon
					// types hide the bait panel.
					if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.NORMAL)
					{
							// Themes below 6 take both tile sprites from the background atlas,
							// e.g. theme 3 uses IngameBgTheme3_2 for bgSprite and IngameBgTheme3_1
							// for bgSpriteOdd.
							if (ingamePanel.stageParam.ThemeNum < 6)
							{
									string bgSpriteName = "IngameBgTheme" + ingamePanel.stageParam.ThemeNum + "_2";
									string bgSpriteNameOdd = "IngameBgTheme" + ingamePanel.stageParam.ThemeNum + "_1";
									UIAtlas bgSpriteAtlas = AssetBundleManager.getAssetBundleAtlas("background", bgSpriteName);
									UIAtlas bgSpriteAtlasOdd = AssetBundleManager.getAssetBundleAtlas("background", bgSpriteNameOdd);

									foreach (UISprite sprite in bgSprite)
									{
											sprite.atlas = bgSpriteAtlas;
											sprite.spriteName = bgSpriteName;

											if (ingamePanel.stageParam.hard)
											{
													// Hard stages tint the background red, lighter for
													// themes below 4 and stronger from theme 4 on.
													sprite.color = ingamePanel.stageParam.ThemeNum < 4 ? new Color(1.0f, 0.7372549f, 0.7372549f, 1.0f) : new Color(1.0f, 0.5137255f, 0.5137255f, 1.0f);
											}
									}
									foreach (UISprite sprite in bgSpriteOdd)
									{
											sprite.atlas = bgSpriteAtlasOdd;
											sprite.spriteName = bgSpriteNameOdd;

											if (ingamePanel.stageParam.hard)
											{
													sprite.color = ingamePanel.stageParam.ThemeNum < 4 ? new Color(1.0f, 0.7372549f, 0.7372549f, 1.0f) : new Color(1.0f, 0.5137255f, 0.5137255f, 1.0f);
											}
									}

									bgColorEffect.SetOriginColor();
							}

							// Bait icons are zero-padded to two digits: bait 3 uses bait_icon_03
							// and bait 12 uses bait_icon_12. No bait hides the bait panel and
							// icon.
							if (ingamePanel.stageParam.BaitNum > 0)
							{
								string baitSpriteName;
								if (ingamePanel.stageParam.BaitNum < 10)
								{
									baitSpriteName = "bait_icon_0" + ingamePanel.stageParam.BaitNum;
								}
								else
								{
									baitSpriteName = "bait_icon_" + ingamePanel.stageParam.BaitNum;
								}
								baitObject.GetComponent<UISprite>().spriteName = baitSpriteName;
							}
							else
							{
								baitPanel.SetActive(false);
								baitObject.SetActive(false);
							}
							originBaitTransform = baitObject.transform;
							// Stored so ReStageStartSetting can return the pumping object to this
							// place after its tween.
							originBaitPumpingPosition = baitPumping.transform.localPosition;
					}
					else
					{
							baitPanel.SetActive(false);
							baitObject.SetActive(false);
					}

					// Turn results start here for this stage play number; MonsterDead fills them
					// and the end request hashes them.
					if (stageStartResult != null)
					{
							stageResult = new StageResult(
									ingamePanel.stageParam.ThemeNum,
									ingamePanel.stageParam.StageNum,
									stageStartResult.stagePlayNum);
					}
					// Lets ProcessLoading start fading out the loading panel.
					loadEnd = true;

					comboBonusSlider.sliderValue = 0;
					monsterRage = new MonsterRage();
					if (stageStartResult != null)
					{
							// Rage behaviour depends on the player's tier and only runs with a
							// real start result.
							monsterRage.Init(this, player.tier);
					}
				}
				else // Tutorial == true
				{
						// Tutorial setup: touch is allowed at once, the pad panel is hidden, the
						// tutorial prefab is placed in front at z -200 and starts at step 1.
						padTouchPossible = true;

						padDisplayPanel.SetActive(false);

						tutorialObject = NGUITools.AddChild(gameObject, (GameObject)Resources.Load("Ingame/Prefab/IngameTutorial", typeof(GameObject)));
						tutorialObject.transform.localPosition = new Vector3(0, 0, -200.0f);
						tutorialObject.GetComponent<CombatTutorial>().ingameManager = this;
						tutorialStep = 1;

						pauseButton.SetActive(false);

						tutorialSkillEffectPrefab = (GameObject)bundleSkill.Load("BloodBomb", typeof(GameObject));

						// The tutorial always uses the theme 5 background and theme 5 music
						// regardless of the stage parameters.
						string bgSpriteName = "IngameBgTheme5_2";
						string bgSpriteNameOdd = "IngameBgTheme5_1";
						UIAtlas bgSpriteAtlas = AssetBundleManager.getAssetBundleAtlas("background", bgSpriteName);
						UIAtlas bgSpriteAtlasOdd = AssetBundleManager.getAssetBundleAtlas("background", bgSpriteNameOdd);

						foreach (UISprite sprite in bgSprite)
						{
								sprite.atlas = bgSpriteAtlas;
								sprite.spriteName = bgSpriteName;

								if (ingamePanel.stageParam.hard)
								{
										sprite.color = ingamePanel.stageParam.ThemeNum < 4 ? new Color(1.0f, 0.7372549f, 0.7372549f, 1.0f) : new Color(1.0f, 0.5137255f, 0.5137255f, 1.0f);
								}
						}
						foreach (UISprite sprite in bgSpriteOdd)
						{
								sprite.atlas = bgSpriteAtlasOdd;
								sprite.spriteName = bgSpriteNameOdd;

								if (ingamePanel.stageParam.hard)
								{
										sprite.color = ingamePanel.stageParam.ThemeNum < 4 ? new Color(1.0f, 0.7372549f, 0.7372549f, 1.0f) : new Color(1.0f, 0.5137255f, 0.5137255f, 1.0f);
								}
						}

						bgColorEffect.SetOriginColor();

						defenceCutSound = (AudioClip)Resources.Load("Sound/CombatSE/se_defence_cut");

						if (ingamePanel.stageParam.configBGM)
						{
								gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/CombatBGM/bgm_theme_5");
								gameObject.GetComponent<AudioSource>().loop = true;
								gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
								gameObject.GetComponent<AudioSource>().Play();
						}

						comboBonusSlider.sliderValue = 0;

						baitObject.SetActive(false);

						player = SessionUtil.FindPlayer();

						// Fills combatSkills from an empty list, so it must run before anything
						// indexes the skills in the tutorial.
						SetTutorialSkill();

						loadEnd = true;

						monsterMoveManager.CatchMonsterActive(0);

						monsterMoveManager.CatchMonsterActive(0);

						tutorialObject.GetComponent<CombatTutorial>().Init();

				}
				
				// Close callback for the smart advice popup. The "continue" choice runs a free
				// retry; the market-link choice opens the store and sets reviewSASComback. A plain
				// close rebuilds the fail panel when neither the capture, exp nor deck panel is
				// up, or resets the re-hunt countdown when the capture panel and re-hunt button
				// are shown.
				ingamePanel.SceneManager.onCloseSmartAdviceGameObject = (obj) =>
				{
						player = SessionUtil.FindPlayer();
						// A missing session player ends the callback without acting.
						if (player == null)
						{
								return;
						}

						if (obj.parameterObject != null && obj.parameterObject is string)
						{
								if ((string)obj.parameterObject == "continue")
								{
										FirstFreeRetry();
								}
								else if ((string)obj.parameterObject == "review")
								{
										reviewSASComback = true;
										smartAdvicePop = false;
										ingamePanel.SceneManager.OpenMarketLink();
								}
						}
						else // confirm close
						{
								if (!captureMonsterPanel.activeSelf)
								{
										if (!failExpPanel.activeSelf && !stageReadyDeckSelectPanel.gameObject.activeSelf)
										{
												NepPopupOk();
										}
								}
								else
								{
										if (reHuntingButtonObject.activeSelf && !stageReadyDeckSelectPanel.gameObject.activeSelf)
										{
												ReHuntNepPopupOk();
										}
								}
								reviewSASComback = false;
								smartAdvicePop = false;
						}						
				};

				InitPadRadius();

				monsterMoveManager.followingGem.SetActive(false);
				// Routes the gem's button message to OnClickGem on this object; the gem stays
				// hidden until ShowGainMonster awards one.
				captureMonsterGem.GetComponent<GainGemAniEventReceiver>().gem.gameObject.GetComponent<UIButtonMessage>().target = gameObject;
				captureMonsterGem.GetComponent<GainGemAniEventReceiver>().gem.gameObject.GetComponent<UIButtonMessage>().functionName = "OnClickGem";
				captureMonsterGem.SetActive(false);
		}

		// ==================== Update =======================

		void Update()
		{
				// Dispatches the current state to its handler. PAUSE and NONE have no case, so
				// nothing advances while paused or while a coroutine such as StageBegin or
				// ProcessStageResult owns the flow.
				switch (stageStatus)
				{
						case StageStatus.LOADING:
								ProcessLoading();
								break;
						case StageStatus.INIT_STAGE:
								ProcessInitStage();
								break;
						case StageStatus.THROW_BAIT:
								ProcessThrowBait();
								break;
						case StageStatus.INIT_ENEMY:
								ProcessInitEnemy();
								break;

						case StageStatus.PHASE:
								ProcessPhase();
								break;

						case StageStatus.PHASE_END_WAIT:
								ProcessPhaseEndWait();
								break;

						case StageStatus.PHASE_CHANGE:
								ProcessPhaseChange();
								break;

						case StageStatus.SHOW_SKILL_EFFECT:
							ProcessShowSkillEffect();
							break;

						case StageStatus.DEFEAT_MONSTER:
								ProcessDefeatMonster();
								break;

						case StageStatus.NEXT_ENEMY:
								ProcessNextEnemy();
								break;

						case StageStatus.NEXT_ENEMY_WAIT:
								ProcessNextEnemyWait();
								break;

						case StageStatus.FINISH:
								ProcessFinish();
								break;

						case StageStatus.RETRY_WAIT:
								ProcessRetryWait();
								break;

						case StageStatus.TUTORIAL:
								ProcessTutorial();
								break;

						case StageStatus.FAIL:
								ProcessFail();
								break;

						case StageStatus.FAIL_WAIT:
								ProcessFailWait();
								break;

						case StageStatus.RESUME_WAIT_COUNTDOWN:
								ProcessResumeCountDown();
								break;
				}

				if (!isTutorial)
				{
					// The round clock runs only during combat phases and before the result
					// coroutine has been started.
					if (IsCombatPhase() == true && wasCallCoroutineStageResult == false)
					{
						// Time skills slow the clock by timeFactor = 2 - buffEffectStat; a stat of
						// 1.2 gives 0.8, so the timer drains at 80% speed. Only the first
						// TimeBoost or TimeBreak entry found in skillOpt is used.
						float timeFactor = 1f;

						for (int i = 0; i < skillOpt.Count; i++)
						{
							if (skillOpt[i] == "TimeBoost")
							{
								for (int j = 0; j < combatSkills.Count; j++)
								{
									// TimeBoost is matched by its icon name in any slot, whether
									// or not that skill is active.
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
									// TimeBreak takes an active skill_icon_21 or any skill_icon_45
									// slot.
									if ((combatSkills[j].IsActive() && combatSkills[j].GetIconSpriteName() == "skill_icon_21") ||
										(combatSkills[j].GetIconSpriteName() == "skill_icon_45"))
									{
										timeFactor = 2f - (float)combatSkills[j].combatSkill.buffEffectStat;
										break;
									}
								}
								break;
							}
						}

						// Real combat time is recorded with the same scaling as the clock.
						combatResult.AddRealCombatTime(Time.deltaTime * timeFactor);

						// Touch stays enabled for as long as the combat clock is running.
						padTouchPossible = true;

						CheckDailyMission();

						// Main time drains first; once it is at or below zero, bonus time drains
						// instead.
						if (!cheatTime && !timeStop)
						{
							if (combatTime > 0)
							{
								combatTime -= (Time.deltaTime * timeFactor);
							}
							else
							{
								bonusTime -= (Time.deltaTime * timeFactor);
							}
						}

						// Labels update only when the whole-second ceiling changes: 7.3 s shows 8
						// and stays until the time drops below 7.0, when it shows 7.
						if (Mathf.CeilToInt(combatTime) != combatTimeInt)
						{
							combatTimeInt = Mathf.CeilToInt(combatTime);

							combatTimeLabel.text = combatTimeInt.ToString();
							// When the main clock shows 0 and bonus time is left, the label
							// switches to the bonus seconds and the bonus display turns on.
							if (combatTimeInt == 0 && bonusTimeInt > 0)
							{
								combatTimeLabel.text = bonusTimeInt.ToString();
								TimeBonusSetting(true, true);
							}

							// Under 8 seconds each new second plays the warning sound and keeps
							// the warning sprite looping.
							if (combatTimeInt < 8)
							{
								if (ingamePanel.stageParam.configSFX)
								{
										timeWarnSound.Play();
								}

								if (combatTimeInt <= 7)
								{
										timeWarningSprite.GetComponent<WarningScript>().WarningLoop(5f);
								}
							}
						}

						if (combatTimeInt == 0)
						{
							if (Mathf.CeilToInt(bonusTime) != bonusTimeInt)
							{
								bonusTimeInt = Mathf.CeilToInt(bonusTime);

								// The bonus slider shows bonus seconds out of 5, so 3 seconds left
								// gives 0.6; each change also replays the label's scale tween.
								timeBonusSlider.sliderValue = bonusTimeInt / 5.0f;
								combatTimeLabel.text = bonusTimeInt.ToString();
								combatTimeLabel.gameObject.GetComponent<TweenScale>().Reset();
								combatTimeLabel.gameObject.GetComponent<TweenScale>().Play(true);
								if (ingamePanel.stageParam.configSFX)
								{
										AudioSource.PlayClipAtPoint(timeBonusSound, transform.position);
								}

								if (combatTimeInt <= 7)
								{
										timeWarningSprite.GetComponent<WarningScript>().WarningLoop(5f);
								}
							}
						}

						// Time over. A held Revive option is consumed here and the frame returns
						// before the result starts; otherwise the result coroutine starts once,
						// guarded by wasCallCoroutineStageResult.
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
								// NONE stops the state handlers while ProcessStageResult runs.
								stageStatus = StageStatus.NONE;

								if (configSFX)
								{
										AudioSource.PlayClipAtPoint(HitSound[3], transform.position);
								}

								fadePanel3D.SetActive(true);
								ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("TIME OVER", true);

								wasCallCoroutineStageResult = true;
								StartCoroutine("ProcessStageResult");
						}
					}

					if (IsCombatPhase())
					{
						// Buff and debuff icons and skill cooldowns only count down during combat
						// phases; outside them skill buttons are disabled every frame.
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

					// Scrolls the background down by bgSpeed units per second unless a pause,
					// resume or help panel is showing; once the total passes 10.25 units it jumps
					// back up by that total, which makes the tiles loop.
					if (pausePanel.activeSelf == false && resumeWaitCountDown.activeSelf == false && firstCombatHelperPanel.activeSelf == false)
					{
						bgMoveAmount += bgSpeed * Time.deltaTime;
						bgSet.transform.Translate(new Vector3(0.0f, -(bgSpeed) * Time.deltaTime, 0.0f));
						if (bgMoveAmount > 10.25f)
						{
							bgSet.transform.Translate(new Vector3(0.0f, bgMoveAmount, 0.0f));
							bgMoveAmount = 0.0f;
						}
					}

					// Debug text is only built once the stage state exists, since ShowDebugData
					// reads combat stats.
					if (!needStageInit && showLog)
					{
							ShowDebugData();
					}
				}

				// Touch input is checked every frame in both normal and tutorial play.
				TouchCheck();
		}

		/// <summary>
		/// Runs the CombatTutorial step matching tutorialStep, 1 to 7; other values run no step.
		/// SetTutorialStep changes the step, and the background keeps scrolling as in normal play.
		/// </summary>
		protected override void ProcessTutorial()
		{
				switch (tutorialStep)
				{
						case 1:
								tutorialObject.GetComponent<CombatTutorial>().Step1();
								break;
						case 2:
								tutorialObject.GetComponent<CombatTutorial>().Step2();
								break;
						case 3:
								tutorialObject.GetComponent<CombatTutorial>().Step3();
								break;
						case 4:
								tutorialObject.GetComponent<CombatTutorial>().Step4();
								break;
						case 5:
								tutorialObject.GetComponent<CombatTutorial>().Step5();
								break;
						case 6:
								tutorialObject.GetComponent<CombatTutorial>().Step6();
								break;
						case 7:
								tutorialObject.GetComponent<CombatTutorial>().Step7();
								break;
				}

				// BG 상시 이동
				bgMoveAmount += bgSpeed * Time.deltaTime;
				bgSet.transform.Translate(new Vector3(0.0f, -(bgSpeed) * Time.deltaTime, 0.0f));
				if (bgMoveAmount > 10.25f)
				{
						bgSet.transform.Translate(new Vector3(0.0f, bgMoveAmount, 0.0f));
						bgMoveAmount = 0.0f;
				}
		}

		public void SetTutorialStep(int val)
		{
				tutorialStep = val;
		}

		/// <summary>
		/// Builds the tutorial skills from an empty combatSkills list: slot 0 is a BloodBomb
		/// needing 15 combo with a 10 s cooldown and a 0.5 instant damage percent doubled, slots 1
		/// and 2 are NoneSkill. Buttons send TutorialSkillUsed to this object instead of the usual
		/// handler.
		/// </summary>
		public void SetTutorialSkill()
		{
				combatSkills.Add(new BloodBomb());
				CombatSkill bloodBomb = new CombatSkill();
				bloodBomb.skillUsablePhase = "ALL";
				bloodBomb.skillName = Localization.Localize("INGAME_TUTORIAL_SKILL_NAME");
				bloodBomb.coolTime = 10.0f;
				bloodBomb.instantDamagePercent = 0.5f;
				bloodBomb.instantDamageMultiply = 2;
				bloodBomb.skillType = "ACTIVE";
				bloodBomb.requireComboCount = 15;
				combatSkills[0].Init(this, bloodBomb, 0);

				combatSkills.Add(new NoneSkill());
				combatSkills[1].Init(this, new CombatSkill(), 1);
				combatSkills.Add(new NoneSkill());
				combatSkills[2].Init(this, new CombatSkill(), 2);

				for (int i = 0; i < skillButtons.Count; i++)
				{
						skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
						skillButtons[i].GetComponent<SkillButtonScript>().target = gameObject;
						skillButtons[i].GetComponent<SkillButtonScript>().functionName = "TutorialSkillUsed";
				}
		}

		/// <summary>
		/// Shows the skill name, spends the required combo, plays the pre-effect and hides the
		/// tutorial hint objects; the effect itself lands 1.2 s later through
		/// TutorialSkillActivate.
		/// </summary>
		public void TutorialSkillUsed()
		{
				skillNameEffect.SetActive(true);
				skillNameEffectLabel.text = combatSkills[0].combatSkill.skillName;
				DecreaseSkillCount(combatSkills[0].GetRequireComboCount());
				combatSkills[0].TutorialPlayPreEffect();
				StartCoroutine("TutorialSkillActivate");
				tutorialObject.GetComponent<CombatTutorial>().DeactiveObjects();
		}

		IEnumerator TutorialSkillActivate()
		{
				yield return new WaitForSeconds(1.2f);

				combatSkills[0].TutorialActivate();
		}

		/// <summary>
		/// Applies tutorial damage to the scripted enemy HP, clamped at 0, plays the hit effects
		/// and updates the bar and label. When HP reaches exactly 0 the tutorial moves to its next
		/// step.
		/// </summary>
		public override void TutorialDamageToEnemy(int val)
		{
				tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp -= val;
				if (tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp < 0)
						tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp = 0;
		
				enemyHpBarHighLight.Warning();
				monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
				monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
				monsterMoveManager.Shaking();
				if (configSFX)
				{
					AudioSource.PlayClipAtPoint(audioClipMonsterHit, gameObject.transform.position);
				}

				enemyHpBar.sliderValue = (float)tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp / (float)tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyMaxHp;
				enemyHpLabel.text = tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp.ToString() + " / " + tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyMaxHp.ToString();
				enemyHpLabel.gameObject.SetActive(true);

				CreateMonsterDamageLabel(val, false, false);

				tutorialObject.GetComponent<CombatTutorial>().stepTotalDamage += val; // Adviser Damage Test

				if (tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp == 0)
				{
						tutorialObject.GetComponent<CombatTutorial>().Next();
				}
		}

		/// <summary>
		/// Lowers the scripted player HP and updates the player bar and "current / max" label.
		/// </summary>
		public override void TutorialDamageToPlayer(int val)
		{
				tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerHp -= val;
				tutorialObject.GetComponent<CombatTutorial>().stepTotalDamage += val; // Adviser Damage Test

				playerHpBar.sliderValue = (float)tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerHp / (float)tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerMaxHp;
				playerHpLabel.text = tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerHp.ToString() + " / " + tutorialObject.GetComponent<CombatTutorial>().TutorialPlayerMaxHp.ToString();
				playerHpLabel.gameObject.SetActive(true);
		}

		/// <summary>
		/// Sends the tutorial status update and waits for it before loading the cutScene0 scene.
		/// </summary>
		public IEnumerator TutorialEnd()
		{
				yield return StartCoroutine("CallTutorialEndApi");
				
				ingamePanel.SceneManager.GoToScene("cutScene0");
		}

		/// <summary>
		/// Each Call...Api method returns the request's Send enumerator; callers run it with
		/// StartCoroutine and may wait on it.
		/// </summary>
		private IEnumerator CallRewardCommentEventApi()
		{
				ApiRequest<object> request = ApiRequestFactory.RewardCommentEvent();

				return request.Send();
		}

		private IEnumerator CallDamageTutorialEndApi()
		{
				// Reports the damage tutorial as seen, using the advice number from the start
				// result.
				ApiRequest<object> request = ApiRequestFactory.DamageTutorialEnd(stageStartResult.damageTurotialAdviceNum);

				return request.Send();
		}

		private IEnumerator CallTutorialEndApi()
		{
				ApiRequest<object> request = ApiRequestFactory.TutorialStatus(TutorialStatus.GATCHAR);

				return request.Send();
		}

		/// <summary>
		/// Builds the begin request from stageParam, narrowing the numbers to short. On success
		/// stageStartResult is replaced; no error handler is passed.
		/// </summary>
		private IEnumerator CallStageBeginApi()
		{
				ApiRequest<StageStartResult> request = ApiRequestFactory.BeginStage(new StageStartParameter
				{
						themeNum = (short)ingamePanel.stageParam.ThemeNum,
						stageNum = (short)ingamePanel.stageParam.StageNum,
						baitNum = (short)ingamePanel.stageParam.BaitNum,
						combatDeckNum = (short)ingamePanel.stageParam.CombatDeckNum,
						hard = ingamePanel.stageParam.hard,
						power = ingamePanel.stageParam.elixirPower,
						hp = ingamePanel.stageParam.elixirHp,
						shield = ingamePanel.stageParam.elixirShield,
						time = ingamePanel.stageParam.elixirTime
				});
				return request.Send(r => stageStartResult = r, null);
		}

		/// <summary>
		/// Same parameters as the normal begin request; for a re-hunt the previous play number is
		/// added so the server can link the two plays.
		/// </summary>
		private IEnumerator CallTowerStageBeginApi()
		{
				var parameter = new StageStartParameter
				{
						themeNum = (short)ingamePanel.stageParam.ThemeNum,
						stageNum = (short)ingamePanel.stageParam.StageNum,
						baitNum = (short)ingamePanel.stageParam.BaitNum,
						combatDeckNum = (short)ingamePanel.stageParam.CombatDeckNum,
						hard = ingamePanel.stageParam.hard,
						power = ingamePanel.stageParam.elixirPower,
						hp = ingamePanel.stageParam.elixirHp,
						shield = ingamePanel.stageParam.elixirShield,
						time = ingamePanel.stageParam.elixirTime
				};

				if (towerRetryCount >= 1 && stageStartResult != null)
				{
						parameter.prevStagePlayNum = stageStartResult.stagePlayNum;
				}

				ApiRequest<StageStartResult> request = ApiRequestFactory.BeginTowerStage(parameter);
				// Tower begin errors go through ErrorHandler.
				return request.Send(r => stageStartResult = r, ErrorHandler);
		}

		/// <summary>
		/// Code 7002 shows the server message in an OK popup whose action is MoveStage and reports
		/// the error as handled; other codes return false.
		/// </summary>
		private bool ErrorHandler(int code, string msg)
		{
				Debug.Log("error : " + code + msg);
				switch (code)
				{
						case 7002:
							ingamePanel.SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, msg,
									MoveStage,
									null);
								return true;
				}
				return false;
		}

		/// <summary>
		/// Sends the stage-end request for this play with the turn results and a checksum over
		/// them; stageEndResult is replaced on success.
		/// </summary>
		private IEnumerator CallStageEndApi(StageResult stageResult)
		{
				StageEndParameter stageEndParameter = new StageEndParameter();
				stageEndParameter.themeNum = (short)ingamePanel.stageParam.ThemeNum;
				stageEndParameter.stageNum = (short)ingamePanel.stageParam.StageNum;
				stageEndParameter.stagePlayNum = stageStartResult.stagePlayNum;
				stageEndParameter.turnResults = this.stageResult.result;

				// Get Checksum
				string checkSumFactors = Constant.CHECKSUM;
				checkSumFactors += stageStartResult.stagePlayNum.ToString();
				foreach (bool result in this.stageResult.result)
				{
						checkSumFactors += result.ToString().ToLower();
				}

				SHA1 sha1 = new SHA1CryptoServiceProvider();
				byte[] checkSumByte = sha1.ComputeHash(UTF8Encoding.UTF8.GetBytes(checkSumFactors));

				// SHA1 of the UTF-8 bytes, written as 40 lowercase hex characters with the dashes
				// of BitConverter removed.
				string checkSum = BitConverter.ToString(checkSumByte).Replace("-", string.Empty).ToLower();

				stageEndParameter.checkSum = checkSum;

				ApiRequest<StageEndResult> request = ApiRequestFactory.EndStage(stageEndParameter);
				return request.Send(r => stageEndResult = r, null);
		}

		private IEnumerator CallStageRetryApi(StageResult stageResult)
		{
				ApiRequest<object> request = ApiRequestFactory.RetryStage(stageResult);
				return request.Send();
		}

		/// <summary>
		/// Sends the run's statistics for score calculation with the same checksum as the end
		/// request; the caller does not wait for it.
		/// </summary>
		private IEnumerator CallCalculateCombatApi()
		{
				CombatCalculateForm form = new CombatCalculateForm();

				form.themeNum = ingamePanel.stageParam.ThemeNum;
				form.stageNum = ingamePanel.stageParam.StageNum;
				form.stagePlayNum = stageStartResult.stagePlayNum;
				form.score = combatResult.GetScoreSum();
				form.clearTime = combatResult.GetRealCombatTime();
				form.appearPadCount = combatResult.GetAllPadCount();
				form.successPadCount = combatResult.GetClearPadCount();
				// When integrity reports a changed value, maxCombo is sent with 100000 added.
				form.maxCombo = !integrity.isChangedValue ? combatResult.GetMaxComboCount() : combatResult.GetMaxComboCount() + 100000;
				form.failCount = combatResult.GetFailCount();
				form.attackPadCount = combatResult.GetOffencePadClearCount();
				form.defencePadCount = combatResult.GetDefencePadClearCount();
				form.multiTouchPadCount = combatResult.GetMultiTouchPadClearCount();
				form.slicePadCount = combatResult.GetSlicePadClearCount();
				form.averagePadClearTime = combatResult.GetPadClearTimeAverage();

				// Get Checksum
				string checkSumFactors = Constant.CHECKSUM;
				checkSumFactors += stageStartResult.stagePlayNum.ToString();
				foreach (bool result in stageResult.result)
				{
						checkSumFactors += result.ToString().ToLower();
				}

				SHA1 sha1 = new SHA1CryptoServiceProvider();
				byte[] checkSumByte = sha1.ComputeHash(UTF8Encoding.UTF8.GetBytes(checkSumFactors));

				string checkSum = BitConverter.ToString(checkSumByte).Replace("-", string.Empty).ToLower();

				form.cs = checkSum;

				ApiRequest<bool> request = ApiRequestFactory.CalculateCombat(form);
				return request.Send();
		}

		/// <summary>
		/// Starts one counting request per daily mission whose type has a case, in parallel, and
		/// ends at once without waiting for them. Counts are narrowed to short, so values above
		/// 32767 do not keep their size.
		/// </summary>
		private IEnumerator CallMissionCountApi()
		{
				foreach (PlayerDailyMission mission in combatResult.dailyMission)
				{
						switch (mission.combatDailyMissionType.value)
						{
								case CombatDailyMissionType.ATTACK_PAD:
										ApiRequest<object> request1 =
												ApiRequestFactory.DailyMissionCounting(mission.missionId,
												                                       (short)combatResult.GetOffencePadClearCount());
										StartCoroutine(request1.Send());
										break;
								case CombatDailyMissionType.DEFENCE_PAD:
										ApiRequest<object> request2 =
												ApiRequestFactory.DailyMissionCounting(mission.missionId,
												                                       (short)combatResult.GetDefencePadClearCount());
										StartCoroutine(request2.Send());
										break;
								case CombatDailyMissionType.MAX_COMBO_COUNT:
										ApiRequest<object> request3 =
												ApiRequestFactory.DailyMissionCounting(mission.missionId,
												                                       (short)combatResult.GetMaxComboCount());
										StartCoroutine(request3.Send());
										break;
								case CombatDailyMissionType.MULTI_TOUCH_PAD:
										ApiRequest<object> request4 =
												ApiRequestFactory.DailyMissionCounting(mission.missionId,
												                                       (short)combatResult.GetMultiTouchPadClearCount());
										StartCoroutine(request4.Send());
										break;
								case CombatDailyMissionType.SLICE_PAD:
										ApiRequest<object> request5 =
												ApiRequestFactory.DailyMissionCounting(mission.missionId,
												                                       (short)combatResult.GetSlicePadClearCount());
										StartCoroutine(request5.Send());
										break;
						}
				}
				yield break;
		}

		// ==================== Process  =======================	

		protected override void ProcessLoading()
		{
				// Waits for loadEnd, then fades the loading sprite at 2 alpha per second. Once
				// alpha is at 0.1 or below the panel hides and play starts: normal play replays
				// the deck card tweens and goes to INIT_STAGE, the tutorial goes to TUTORIAL.
				if (loadEnd)
				{
						if (loadingFadeSprite.alpha <= 0.1f)
						{
								loadingPanel.SetActive(false);

								if (!isTutorial)
								{
									// Ingame Start
									topPanel.SetActive(true);
									bottomPanel.SetActive(true);

									foreach (MonsterCard card in playerMonster)
									{
											card.gameObject.transform.parent.gameObject.GetComponent<TweenPosition>().Reset();
											card.gameObject.transform.parent.gameObject.GetComponent<TweenScale>().Reset();
											card.gameObject.transform.parent.localScale = new Vector3(1.0f, 1.0f, 1.0f);
											card.gameObject.transform.parent.gameObject.GetComponent<TweenPosition>().enabled = true;
											card.gameObject.transform.parent.gameObject.GetComponent<TweenScale>().enabled = true;
									}

									stageStatus = StageStatus.INIT_STAGE;
								}
								else
								{
										// Tutorial Start
										stageStatus = StageStatus.TUTORIAL;
										tutorialObject.GetComponent<CombatTutorial>().Next();
								}
						}
						loadingFadeSprite.alpha -= Time.deltaTime * 2.0f;
				}
		}

		/// <summary>
		/// On a restage (needStageInit) rebuilds stats, skills, elixirs, music and the first fail
		/// card as Start does. Then it fills the player HP bar at one full bar per second and moves
		/// to THROW_BAIT once it is full.
		/// </summary>
		protected override void ProcessInitStage()
		{
				if (needStageInit)
				{
						playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(ingamePanel.stageParam.deckType);

						playerCombatStat = new PlayerCombatStat(integrity, playerDecks, player, 0, 0);
						enemyCombatStat = new EnemyCombatStat(integrity, stageStartResult.enemies[turn - 1], Zenrilin.Model.PlayType.INGAME_COMBAT, null);
						combatStat = new CombatStat(stageStartResult.enemies[turn - 1], this);

						combatStat.GetCombat().SetPadIndex();

						for (int i = 0; i < playerMonster.Count; i++)
						{
								Monster monster = playerDecks.Find(m => m.GetSlotNumber(ingamePanel.stageParam.deckType) == i + 1);

								if (monster != null)
								{
										if (monster.combatSkill != null)
										{
												AddSkillByNum(monster.combatSkill, monster.GetSlotNumber(ingamePanel.stageParam.deckType) - 1);
										}
										else
										{
												combatSkills[i] = new NoneSkill();
												combatSkills[i].Init(this, new CombatSkill(), i);
										}
								}
								else
								{
										combatSkills[i] = new NoneSkill();
										combatSkills[i].Init(this, new CombatSkill(), i);
								}
						}

						if (ingamePanel.stageParam.elixirPower)
						{
								itemList.Add(new AttackPowerItem());
								CombatSkill elixir = new CombatSkill();
								SetItemStat(elixir, itemList.Count - 1, 1001, "ITEM", "ALL", 0, 0, 0, 0, 0, 0, 0, 0, "ElixirPower");
								itemList[itemList.Count - 1].Init(this, elixir, 999);
						}
						if (ingamePanel.stageParam.elixirHp)
						{
								itemList.Add(new HPBoostItem());
								CombatSkill elixir = new CombatSkill();
								SetItemStat(elixir, itemList.Count - 1, 1002, "ITEM", "ALL", 0, 0, 0, 0, 0, 0, 0, 0, "ElixirHp");
								itemList[itemList.Count - 1].Init(this, elixir, 999);
						}
						if (ingamePanel.stageParam.elixirShield)
						{
								itemList.Add(new ShieldItem());
								CombatSkill elixir = new CombatSkill();
								SetItemStat(elixir, itemList.Count - 1, 1003, "ITEM", "ALL", 0, 0, 0, 0, 0, 0, 0, 0, "ElixirShield");
								itemList[itemList.Count - 1].Init(this, elixir, 999);
						}
						if (ingamePanel.stageParam.elixirTime)
						{
								itemList.Add(new TimeBoostItem());
								CombatSkill elixir = new CombatSkill();
								// The time elixir built on a restage carries a buffEffectStat of
								// 0.30.
								SetItemStat(elixir, itemList.Count - 1, 1004, "ITEM", "ALL", 0, 0, 0, 0, 0, 0.30f, 0, 0, "ElixirTime");
								itemList[itemList.Count - 1].Init(this, elixir, 999);
						}	

						for (int i = 0; i < skillButtons.Count; i++)
						{
								skillButtons[i].GetComponent<SkillButtonScript>().Init(combatSkills[i]);
						}	
						
						if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
						{
								if (ingamePanel.stageParam.configBGM)
								{
										gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load(
												"Sound/CombatBGM/bgm_theme_" + ingamePanel.stageParam.ThemeNum);
										gameObject.GetComponent<AudioSource>().loop = true;
										gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
										gameObject.GetComponent<AudioSource>().Play();
								}
						}
						else
						{
								if (ingamePanel.stageParam.configBGM)
								{
										gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Raid/raid_ingame_bgm");
										gameObject.GetComponent<AudioSource>().loop = true;
										gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
										gameObject.GetComponent<AudioSource>().Play();
								}
						}

						SetButtonsEnable(false);

						playerHpBar.sliderValue = 0;
						enemyHpBar.sliderValue = 0;

						failMonsterCard[turn - 1].Enemy = stageStartResult.enemies[turn - 1];
						failMonsterCard[turn - 1].gameObject.SetActive(true);
						failMonsterCard[turn - 1].StatLabel.text = stageStartResult.enemies[turn - 1].monsterName;
						failMonsterCard[turn - 1].StatLabel.enabled = true;

						bool isAddX = false;
						if (stageStartResult.enemies[turn - 1].unique && stageStartResult.gem != null)
						{
							isAddX = true;
							failGem.SetActive(true);
						}
						failPanelMonsterGrid.transform.localPosition = new Vector3(!isAddX ? 0 : -76, failPanelMonsterGrid.transform.localPosition.y, failPanelMonsterGrid.transform.localPosition.z);
						failPanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;
						FailMonsterFocusOn(turn - 1);
						
						playerHpLabel.text = "0,000";
						enemyHpLabel.text = "0,000";

						needStageInit = false;
				}

				// While HpBarSlidingWait is set, which ReStageStartSetting does, the player bar is
				// not filled and the state stays here.
				if (HpBarSlidingWait == false)
				{
						if (playerHpBar.sliderValue != 1.0f)
						{
								playerHpBar.sliderValue = Mathf.Min(playerHpBar.sliderValue + Time.deltaTime, 1.0f);
						}

						if (playerHpBar.sliderValue == 1.0f)
						{
								ShowPlayerHpLabel();
								stageStatus = StageStatus.THROW_BAIT;
						}
				}
		}

		/// <summary>
		/// Without bait the first monster pops at once; with bait the throw animation plays first.
		/// Either path enters INIT_ENEMY, shows the hard marker for hard non-tower stages, and
		/// tints and scales the monster for a unique or event first enemy.
		/// </summary>
		protected override void ProcessThrowBait()
		{
				if (ingamePanel.stageParam.BaitNum == 0)
				{
						// Show NextEnemy Directly - No Bait
						stageStatus = StageStatus.INIT_ENEMY;

						// Stage Ready
						if (ingamePanel.stageParam.hard && ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
						{
								hardSprite.SetActive(true);
						}

						monsterMoveManager.FirstMonsterPop();

						// A unique first enemy is tinted gold and scaled to 1.4 times the base; an
						// enemy that is both unique and event ends with the event tint and 1.1
						// scale, since that block runs second.
						if (stageStartResult.enemies[0].unique == true)
						{
								monster2D.GetComponent<tk2dSprite>().color = new Color(1.0f, (226.0f / 255.0f), (60.0f / 255.0f), 1.0f);
								monster2D.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(1.0f, (217.0f / 255.0f), (0.0f / 255.0f), 1.0f);
								monster2D.transform.localScale = monsterOriginScale;
								monster2D.transform.localScale *= 1.4f;
								monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSprite>().color = new Color(1.0f, (217.0f / 255.0f), (0.0f / 255.0f), 1.0f);
						}

						if (stageStartResult.enemies[0].eventStage == true)
						{
								monster2D.GetComponent<tk2dSprite>().color = new Color((133.0f / 255.0f), 1.0f, (240.0f / 255.0f), 1.0f);
								monster2D.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(0.0f, 1.0f, (224.0f / 255.0f), 1.0f);
								monster2D.transform.localScale = monsterOriginScale;
								monster2D.transform.localScale *= 1.1f;
								monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSprite>().color = new Color((133.0f / 255.0f), 1.0f, (240.0f / 255.0f), 1.0f);
						}
				}
				else
				{
						// Show ThrowBait; Throw Bait => NextEnemy
						if (throwBaitWaitTime > 0)
						{
							// First phase: 0.2 s of waiting before the throw starts.
							throwBaitWaitTime -= Time.deltaTime;
						}
						else if (throwBaitTime > 0)
						{
							// For the next 1.5 s the throw animation and highlight tweens are
							// started again every frame.
							throwBaitTime -= Time.deltaTime;
							baitObject.GetComponent<Animation>().enabled = true;
							baitObject.GetComponent<Animation>().Play("ingame_bait");
							baitHighlight.GetComponent<TweenScale>().Play(true);
							baitHighlight.GetComponent<TweenRotation>().Play(true);
							baitHighlight.GetComponent<TweenAlpha>().Play(true);
							baitPumping.GetComponent<TweenPosition>().Play(true);
						}
						else
						{
							// Both timers spent: smoke plays, the bait hides, both bait sounds
							// play and the timers are restored so the next stage throws the same
							// way.
							baitSmokeAnimator.gameObject.SetActive(true);
							baitSmokeAnimator.PlayFromFrame(1);
							baitSmokeAnimator.AnimationCompleted = BaitAnimatorEnd;
							baitObject.gameObject.SetActive(false);
							if (configSFX)
							{
									AudioSource.PlayClipAtPoint(baitSound[0], this.transform.position);
									AudioSource.PlayClipAtPoint(baitSound[1], this.transform.position);
							}
							baitObject.GetComponent<Animation>().Play("ingame_bait_reposition");
							baitPanel.GetComponent<TweenPosition>().Play(true);

							throwBaitTime = 1.5f;
							throwBaitWaitTime = 0.2f;

							// Stage Ready
							if (ingamePanel.stageParam.hard && ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
							{
									hardSprite.SetActive(true);
							}

							// Show NextEnemy
							stageStatus = StageStatus.INIT_ENEMY;

							monsterMoveManager.FirstMonsterPop();

							if (stageStartResult.enemies[0].unique == true)
							{
									monster2D.GetComponent<tk2dSprite>().color = new Color(1.0f, (226.0f / 255.0f), (60.0f / 255.0f), 1.0f);
									monster2D.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(1.0f, (217.0f / 255.0f), (0.0f / 255.0f), 1.0f);
									monster2D.transform.localScale = monsterOriginScale;
									monster2D.transform.localScale *= 1.4f;
									monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSprite>().color = new Color(1.0f, (217.0f / 255.0f), (0.0f / 255.0f), 1.0f);
							}

							if (stageStartResult.enemies[0].eventStage == true)
							{
									monster2D.GetComponent<tk2dSprite>().color = new Color((133.0f / 255.0f), 1.0f, (240.0f / 255.0f), 1.0f);
									monster2D.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(0.0f, 1.0f, (224.0f / 255.0f), 1.0f);
									monster2D.transform.localScale = monsterOriginScale;
									monster2D.transform.localScale *= 1.1f;
									monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSprite>().color = new Color((133.0f / 255.0f), 1.0f, (240.0f / 255.0f), 1.0f);
							}
						}
				}

		}

		/// <summary>
		/// Runs its body once per stage, since monsterPoped is only cleared by ReStageStartSetting.
		/// A plain enemy plays the normal appear sound; a unique or event enemy plays the unique
		/// sound and shows the special or boss icon, and a unique one with a gem also shows the gem
		/// that follows the monster.
		/// </summary>
		private void MonsterPoped()
		{
			if (monsterPoped == false)
			{
				monsterPoped = true;
				bossSprite.gameObject.SetActive(false);
				if (stageStartResult.enemies[turn - 1].unique == false && stageStartResult.enemies[turn - 1].eventStage == false)
				{
						if (configSFX)
						{
								monsterAppearSound.Play();
						}
				}
				else
				{
						if (configSFX)
						{
								uniqueMonsterAppearSound.Play();
						}

						if (stageStartResult.enemies[turn - 1].eventStage == true)
						{
								bossSprite.spriteName = "icon_special";
						}
						else
						{
								bossSprite.spriteName = "icon_boss";
								if (stageStartResult.gem != null && monsterMoveManager.followingGem.activeSelf == false)
								{
									monsterMoveManager.followingGem.SetActive(true);
								}
						}

						bossSprite.gameObject.SetActive(true);
				}
			}
		}
	
		/// <summary>
		/// Waits for isMonsterPop, fills the enemy HP bar at one bar per second, then hands control
		/// to StageBegin, records the combat time limit and copies the start result's daily
		/// missions into combatResult.
		/// </summary>
		protected override void ProcessInitEnemy()
		{
				if (isMonsterPop)
				{
						MonsterPoped();
						if (enemyHpBar.sliderValue != 1.0f)
						{
								enemyHpBar.sliderValue = Mathf.Min(enemyHpBar.sliderValue + Time.deltaTime, 1.0f);
						}

						if (enemyHpBar.sliderValue == 1.0f)
						{
								ShowEnemyHpLabel();
								
								// NONE keeps Update from running this step again while StageBegin
								// runs.
								stageStatus = StageStatus.NONE;
								StartCoroutine("StageBegin", 0.0f);

								combatResult.SetMaxCombatTime(combatStat.GetCombatTime());

								if (stageStartResult.combatDailyMissions != null)
								{
										for (int i = 0; i < stageStartResult.combatDailyMissions.Count; i++)
										{
												combatResult.AddDailyMission(stageStartResult.combatDailyMissions[i]);
										}
								}

								SetButtonsEnable(false);
						}
				}
		}

		/// <summary>
		/// Waits until no pad is active, then asks combatStat to change phase. A real change adds a
		/// 1 s interval with the phase sound; entering defence also ends any active Berserker among
		/// the three slots and shows the defence cut scene.
		/// </summary>
		protected override void ProcessPhaseEndWait()
		{
				if(combatStat.GetCombat().IsExistActivatePad() == false)
				{
					// With no phase change the interval stays 0, so ProcessPhaseChange continues
					// almost at once.
					phaseInterval = 0;

					combatStat.PhaseChange();
					if (combatStat.GetBeforePhase() != combatStat.GetCurrentPhase())
					{
							phaseInterval = 1.0f;

							phaseChangeSoundEffect.CheckSoundEffect();
							phaseChangeSoundEffect.Init(ingamePanel.stageParam.configSFX, combatStat.GetCurrentPhase());
					}
					if (combatStat.GetCurrentPhase() == Phase.DEFENCE && combatStat.GetBeforePhase() != combatStat.GetCurrentPhase())
					{
						for(int i = 0; i < 3; i++)
						{
							if(combatSkills[i].IsActive() && combatSkills[i] is Berserker)
							{
								combatSkills[i].DeActivate();
							}
						}
						
						defenceCutScenePanel.SetActive(true);
						if (configSFX)
						{
							AudioSource.PlayClipAtPoint(defenceCutSound, gameObject.transform.position);
						}
					}

					stageStatus = StageStatus.PHASE_CHANGE;
				}
		}

		/// <summary>
		/// Counts down phaseInterval with touch blocked, then sets the fade panel and monster
		/// animation for the new phase, loads its phase time and returns to PHASE.
		/// </summary>
		protected override void ProcessPhaseChange()
		{
				// The >= test means even a zero interval spends one frame here before continuing.
				if (phaseInterval >= 0)
				{
						phaseInterval -= Time.deltaTime;

						padTouchPossible = false;
				}
				else
				{
					defenceCutScenePanel.SetActive(false);

					switch (combatStat.GetCurrentPhase())
					{
							case Phase.DEFENCE:
									fadePanel3D.SetActive(true);
									monster2D.GetComponent<tk2dSpriteAnimator>().Play("attackMove");
									break;
							case Phase.OFFENCE:
									fadePanel3D.SetActive(false);
									monster2D.GetComponent<tk2dSpriteAnimator>().Play("move");
									break;
							default:
									break;
					}

					phaseTime = combatStat.GetPhaseTime();
					ticInterval = 0;

					stageStatus = StageStatus.PHASE;
				}
		}

		/// <summary>
		/// Two stages. First, while isDeadMonster is false and the monster is not yet DEAD, it
		/// hides the monster, deactivates the player skills, plays the capture animation for the
		/// enemy type, shows the defeat card and switches the monster to DEAD. Once isDeadMonster
		/// is true it fills the pause and fail card rows, moves both grids, advances turn and waits
		/// for the next enemy.
		/// </summary>
		protected override void ProcessDefeatMonster()
		{
				if (isDeadMonster == false)
				{
					if (monsterMoveManager.monsterState != MonsterMoveManager.MonsterState.DEAD)
					{
							monster2D.SetActive(false);
							monsterMoveManager.monsterShadow.SetActive(false);
							monsterMoveManager.monsterTail.SetActive(false);

							foreach (ISkill skill in combatSkills)
							{
									skill.DeActivate();
							}

						// Capture animation 1 for unique, 2 for event and 0 for a plain enemy.
						if (stageStartResult.enemies[turn - 1].unique)
						{
								monsterMoveManager.CatchMonsterActive(1);
						}
						else if (stageStartResult.enemies[turn - 1].eventStage)
						{
								monsterMoveManager.CatchMonsterActive(2);
						}
						else
						{
								monsterMoveManager.CatchMonsterActive(0);
						}

						// enemies[turn] is the next enemy; its type is handed to the movement
						// manager and left unchanged when it is plain. This branch is only reached
						// for turns below 3.
						if (stageStartResult.enemies[turn].unique)
						{
								monsterMoveManager.uniqueType = 1;
						}
						else if (stageStartResult.enemies[turn].eventStage)
						{
								monsterMoveManager.uniqueType = 2;
						}

						deadMonsterCard.Enemy = stageStartResult.enemies[turn - 1];
						deadMonsterCard.gameObject.SetActive(true);
						StartCoroutine("PlayLargeCardPopSound");

						monsterMoveManager.ChangeState("DEAD");
					}
				}
				else
				{
						bool isAddX = false;
						bool isAddNext = false;

						pauseMonsterCard[turn - 1].Enemy = stageStartResult.enemies[turn - 1];
						pauseMonsterCard[turn - 1].gameObject.SetActive(true);
						pauseMonsterCard[turn - 1].StatLabel.text = stageStartResult.enemies[turn - 1].monsterName;
						pauseMonsterCard[turn - 1].StatLabel.enabled = true;
						// Once the gem is shown it stays counted, so later offsets keep room for
						// it.
						if (pauseGem.activeSelf || (stageStartResult.enemies[turn - 1].unique && stageStartResult.gem != null))
						{
							isAddX = true;
							pauseGem.SetActive(true);
						}

						failMonsterCard[turn].Enemy = stageStartResult.enemies[turn];
						failMonsterCard[turn].gameObject.SetActive(true);
						failMonsterCard[turn].StatLabel.text = stageStartResult.enemies[turn].monsterName;
						failMonsterCard[turn].StatLabel.enabled = true;
						if (failGem.activeSelf || (stageStartResult.enemies[turn].unique && stageStartResult.gem != null))
						{
							isAddNext = true;
							failGem.SetActive(true);
						}

						// Grid offsets grow by one card width per defeat: after turn 1 the pause
						// grid sits at 0, or -76 with a gem, and the fail grid at -76 or -144;
						// after turn 2 they are -76 or -144 and -144 or -220.
						if (turn == 1)
						{
								pausePanelMonsterGrid.transform.localPosition = new Vector3(!isAddX ? 0 : -76, pausePanelMonsterGrid.transform.localPosition.y, pausePanelMonsterGrid.transform.localPosition.z);
								failPanelMonsterGrid.transform.localPosition = new Vector3(!isAddNext ? -76.0f : -144.0f, failPanelMonsterGrid.transform.localPosition.y, failPanelMonsterGrid.transform.localPosition.z);	
						}
						else if (turn == 2)
						{
								pausePanelMonsterGrid.transform.localPosition = new Vector3(!isAddX ? -76 : -144, pausePanelMonsterGrid.transform.localPosition.y, pausePanelMonsterGrid.transform.localPosition.z);
								failPanelMonsterGrid.transform.localPosition = new Vector3(!isAddNext ? -144.0f : -220.0f, failPanelMonsterGrid.transform.localPosition.y, failPanelMonsterGrid.transform.localPosition.z);
						}
						pausePanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;
						failPanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;

						FailMonsterFocusOn(turn);
						// turn advances only after the rows were filled by the old index.
						turn++;

						roundLabel.text = turn.ToString();

						stageStatus = StageStatus.NEXT_ENEMY_WAIT;
				}
		}
	
		/// <summary>
		/// Waits for nextEnemyEnter, clears it and moves to NEXT_ENEMY.
		/// </summary>
		protected override void ProcessNextEnemyWait()
		{
				if (nextEnemyEnter)
				{
						stageStatus = StageStatus.NEXT_ENEMY;
						nextEnemyEnter = false;
				}
		}

		/// <summary>
		/// First frame builds stats for enemies[turn - 1], removes the previous monster's skills,
		/// resets tint, scale and rotation, shows the monster and plays its appear sound and icon.
		/// Later frames fill the enemy HP bar and then start StageBegin and move combatResult to
		/// the next turn.
		/// </summary>
		protected override void ProcessNextEnemy()
		{
				if (isNextEnemyInit == false)
				{
						enemyHpLabel.gameObject.SetActive(false);
						enemyCombatStat = new EnemyCombatStat(integrity, stageStartResult.enemies[turn - 1], Zenrilin.Model.PlayType.INGAME_COMBAT, null);
						combatStat = new CombatStat(stageStartResult.enemies[turn - 1], this);

						isNextEnemyInit = true;

						// Walks backwards so RemoveAt does not skip entries.
						for (int i = monsterCombatSkills.Count - 1; i >= 0; i--)
						{
								monsterCombatSkills[i].DeActivate();
								monsterCombatSkills[i].RemovePassive();
								monsterCombatSkills.RemoveAt(i);
						}

						if (enemyCombatStat.isUnique)
						{
								monster2D.GetComponent<tk2dSprite>().color = new Color(1.0f, (226.0f / 255.0f), (60.0f / 255.0f), 1.0f);
								monster2D.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(1.0f, (217.0f / 255.0f), (0.0f / 255.0f), 1.0f);
								monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSprite>().color = new Color(1.0f, (217.0f / 255.0f), (0.0f / 255.0f), 1.0f);
								// Scale and rotation are reset from the base before the 1.4
								// multiplier, so it does not compound across enemies.
								monster2D.transform.localScale = monsterOriginScale;
								monster2D.transform.localRotation = monsterOriginRotation;
								monster2D.transform.localScale *= 1.4f;
						}
						else
						{
								monster2D.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
								monster2D.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
								monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
								monster2D.transform.localScale = monsterOriginScale;
								monster2D.transform.localRotation = monsterOriginRotation;
						}

						if (stageStartResult.enemies[turn - 1].eventStage == true)
						{
								monster2D.GetComponent<tk2dSprite>().color = new Color((133.0f / 255.0f), 1.0f, (240.0f / 255.0f), 1.0f);
								monster2D.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(0.0f, 1.0f, (224.0f / 255.0f), 1.0f);
								monster2D.transform.localScale = monsterOriginScale;
								monster2D.transform.localRotation = monsterOriginRotation;
								monster2D.transform.localScale *= 1.1f;
								monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSprite>().color = new Color((133.0f / 255.0f), 1.0f, (240.0f / 255.0f), 1.0f);
						}

						monster2D.SetActive(true);
						monsterMoveManager.monsterShadow.SetActive(true);
						monsterMoveManager.monsterTail.SetActive(true);

						isDeadMonster = false;

						bossSprite.gameObject.SetActive(false);
						if (stageStartResult.enemies[turn - 1].unique == false && stageStartResult.enemies[turn - 1].eventStage == false)
						{
								if (configSFX)
								{
										monsterAppearSound.Play();
								}
						}
						else
						{
								if (configSFX)
								{
									uniqueMonsterAppearSound.Play();
								}

								if (stageStartResult.enemies[turn - 1].eventStage == true)
								{
										bossSprite.spriteName = "icon_special";
								}
								else
								{
										bossSprite.spriteName = "icon_boss";
										if (stageStartResult.gem != null && monsterMoveManager.followingGem.activeSelf == false)
										{
											monsterMoveManager.followingGem.SetActive(true);
										}
								}

								bossSprite.gameObject.SetActive(true);
						}	

						padTouchPossible = false;
				}
				if (enemyHpBar.sliderValue != 1.0f)
				{
						enemyHpBar.sliderValue = Mathf.Min(enemyHpBar.sliderValue + Time.deltaTime, 1.0f);
				}

				if (enemyHpBar.sliderValue == 1.0f)
				{
						ShowEnemyHpLabel();
						isNextEnemyInit = false;
						stageStatus = StageStatus.NONE;
						StartCoroutine("StageBegin", 0.0f);

						combatResult.SetResultNext();
						combatResult.SetMaxCombatTime(combatStat.GetCombatTime());

						monsterMoveManager.ChangeState("NOMAL");
				}
		}

		/// <summary>
		/// Round intro: loads the timer from combatStat, shows the start message for startTime
		/// seconds, plays the fight sound on turn 1 and, for a defence phase, shows the cut scene
		/// for 1 s. Each wait is followed by a loop that holds while paused; at the end touch
		/// returns, the state goes back to PHASE and the result guard is cleared.
		/// </summary>
		private IEnumerator StageBegin(float delayTime)
		{
				phaseChangeSoundEffect.Init(ingamePanel.stageParam.configSFX, combatStat.GetCurrentPhase());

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
				// Round sprite names follow the turn, e.g. turn 2 gives icon_round2.
				roundSprite.GetComponent<UISprite>().spriteName = "icon_round" + turn;
				roundNumImageLabel.text = turn.ToString();

				startMessage.SetActive(true);

				if (combatStat.GetCurrentPhase() == Phase.DEFENCE)
				{
						fadePanel3D.SetActive(true);
						monster2D.GetComponent<tk2dSpriteAnimator>().Play("attackMove");
				}
				else
				{
						fadePanel3D.SetActive(false);
						monster2D.GetComponent<tk2dSpriteAnimator>().Play("move");
				}

				if (turn == 1 && configSFX)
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
				if (combatStat.GetCurrentPhase() == Phase.DEFENCE)
				{
					defenceCutScenePanel.SetActive(true);
					if (configSFX)
					{
						AudioSource.PlayClipAtPoint(defenceCutSound, gameObject.transform.position);
					}

					yield return new WaitForSeconds(1.0f);
					while (isPause)
					{
						yield return null;
					}
					defenceCutScenePanel.SetActive(false);
				}
				padTouchPossible = true;
				ticInterval = 0;
				stageStatus = StageStatus.PHASE;

				// Clearing the guard re-enables damage and result handling, which a revive or
				// retry left blocked.
				wasCallCoroutineStageResult = false;

				SetButtonsEnable(true);

				monsterLive = true;
		}

		/// <summary>
		/// Sends the stage-end request and waits for it; after a win it also waits for the last
		/// monster effect. The clear decision comes from stageEndResult.cleared: a clear stores exp
		/// and shows the capture results, otherwise FAIL_WAIT starts with a 3 s delay and the
		/// defeat music.
		/// </summary>
		protected override IEnumerator ProcessStageResult()
		{
				SetButtonsEnable(false);
				padTouchPossible = false;

				yield return StartCoroutine("CallStageEndApi", stageResult);

				// wait for last monster move end
				if (winning)
				{
					while (!monsterMoveManager.lastMonsterEffectPlayed)
					{
						yield return new WaitForSeconds(0.1f);
					}
				}
				
				if (stageEndResult.cleared == true)
				{
					isCombatEnd = true;

					yield return new WaitForSeconds(1.0f);

					gameObject.GetComponent<AudioSource>().Stop();
					if (configSFX)
					{
						AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/se_victory_celebration"), gameObject.transform.position);
						AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Voice/voice_win"), gameObject.transform.position);
					}

						// Exp is read for three monsters, so gainedXp must have at least three
						// entries.
						for (var i = 0; i < 3; i++)
						{
								combatResult.SetExp(i, stageEndResult.gainedXp[i]);
						}

					yield return StartCoroutine("ShowGainMonster");
				}
				else
				{
					failWaitTime = 3.0f;

					stageStatus = StageStatus.FAIL_WAIT;

					monsterMoveManager.ChangeState("PLAYER_FAIL");

					gameObject.GetComponent<AudioSource>().Stop();
					if (configSFX)
					{
						gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/CombatBGM/bgm_defeat");
						gameObject.GetComponent<AudioSource>().loop = false;
						gameObject.GetComponent<AudioSource>().Play();
					}
				}
		}

		/// <summary>
		/// After the 3 s wait builds the fail panel through RetrySetting, records the combat in the
		/// daily history and, outside towers, may show smart advice. A level change from 5 to 6
		/// skips that here; FailExpShowEnd shows the advice for that case.
		/// </summary>
		protected override void ProcessFailWait()
		{
				if (failWaitTime > 0)
				{
						failWaitTime -= Time.deltaTime;
				}
				else
				{
						retryCount = 10;
						RetrySetting();

						if (oldPlayer.level != 5 || SessionUtil.FindPlayer().level != 6)
						{
								DailyCombatHistory.Load().AddHistory(combatResult);
								if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
								{
										smartAdvicePop = ingamePanel.SceneManager.SmartAdviceOnCombatResult(combatResult);
								}

								// While advice is showing the retry button is disabled and the
								// countdown sound paused; ProcessFail restores both once advice
								// ends.
								if (smartAdvicePop)
								{
										retryButton.isEnabled = false;
										if (configSFX)
										{
												defeatCountDownSound.Pause();
										}
								}
						}

						
						stageStatus = StageStatus.FAIL;
				}
		}

		// ==================== ShowResults  =======================

		private IEnumerator ShowLevelUp(bool changeScene)
		{
				// Fetches the updated player and shows each stat row only when that stat rose; row
				// 3 always shows. With changeScene false the panel closes after levelUpShowTime
				// and buttons return; with true it stays up for the scene change that follows.
				player = SessionUtil.FindPlayer();

				newLevelLabel.text = player.level.ToString();

				combatResult.levelUp = true;

				if (oldPlayer.baseHp < player.baseHp)
				{
						// Row text is the old value, a white localized arrow, then the new value
						// in green, e.g. old 100 and new 120 give 100, the arrow, then 120.
						levelUpInfoNum[0].text = oldPlayer.baseHp + "[ffffff] " + Localization.Localize("TRIANGLE_RIGHT") + " [b4f287]" + player.baseHp;
						levelUpInfoNum[0].gameObject.SetActive(true);
						levelUpInfoText[0].gameObject.SetActive(true);
				}
				else
				{
						levelUpInfoNum[0].gameObject.SetActive(false);
						levelUpInfoText[0].gameObject.SetActive(false);
				}
				if (oldPlayer.maxDeckCost < player.maxDeckCost)
				{
						levelUpInfoNum[1].text = oldPlayer.maxDeckCost + "[ffffff] " + Localization.Localize("TRIANGLE_RIGHT") + " [b4f287]" + player.maxDeckCost;
						levelUpInfoNum[1].gameObject.SetActive(true);
						levelUpInfoText[1].gameObject.SetActive(true);
						combatResult.maxCostIncrease = true;
				}
				else
				{
						levelUpInfoNum[1].gameObject.SetActive(false);
						levelUpInfoText[1].gameObject.SetActive(false);
				}
				if (oldPlayer.maxFriend < player.maxFriend)
				{
						levelUpInfoNum[2].text = oldPlayer.maxFriend + "[ffffff] " + Localization.Localize("TRIANGLE_RIGHT") + " [b4f287]" + player.maxFriend;
						levelUpInfoNum[2].gameObject.SetActive(true);
						levelUpInfoText[2].gameObject.SetActive(true);
				}
				else
				{
						levelUpInfoNum[2].gameObject.SetActive(false);
						levelUpInfoText[2].gameObject.SetActive(false);
				}

				levelUpInfoNum[3].gameObject.SetActive(true);
				levelUpInfoText[3].gameObject.SetActive(true);

				levelUpPanel.SetActive(true);
				// Both grids are sorted and laid out again after rows were shown or hidden.
				levelUpInfoNumGrid.sorted = true;
				levelUpInfoNumGrid.Reposition();
				levelUpInfoTextGrid.sorted = true;
				levelUpInfoTextGrid.Reposition();

				gameObject.GetComponent<AudioSource>().Stop();
				if (configSFX)
				{
					gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Common/se_tier_upgrade");
					gameObject.GetComponent<AudioSource>().loop = false;
					gameObject.GetComponent<AudioSource>().Play();

					AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Voice/voice_levelup"), gameObject.transform.position);
				}

				SetButtonsEnable(false);
				yield return new WaitForSeconds(levelUpShowTime);

				if (!changeScene)
				{
					foreach (UILabel lb in levelUpInfoNum)
					{
						lb.gameObject.SetActive(false);
					}
					foreach (UILabel lb in levelUpInfoText)
					{
						lb.gameObject.SetActive(false);
					}
					levelUpPanel.SetActive(false);
					SetButtonsEnable(true);
				}
		}

		private IEnumerator ShowGainMonster()
		{
			// Fills card i from stageEndResult.monsters[i], so monsters must have at least as many
			// entries as there are capture cards.
			for (var i = 0; i < captureMonsterCard.Count; i++)
			{
					captureMonsterCard[i].Monster = stageEndResult.monsters[i];
					captureMonsterCard[i].StatLabel.text = stageEndResult.monsters[i].monsterName;
					captureMonsterCard[i].StatLabel.enabled = true;
			}
			SetResultLabel();

			fadePanel.SetActive(true);

			// On a tower re-hunt the re-hunt button is gone; on the first tower run the header
			// shows the NEP counter for buying another run.
			if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER && towerRetryCount > 0)
			{
					reHuntingButtonObject.SetActive(false);
			}
			else if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER && towerRetryCount == 0)
			{
					ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions()
					{
							NepVisible = true,
					};
					ingamePanel.SceneManager.HeaderPanel.Options = ingamePanel.HeaderOptions;
					ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(false);
			}
			captureMonsterPanel.SetActive(true);
			if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
			{
					reHuntingCountLabel.gameObject.SetActive(false);
					reHuntingBackAnimator.gameObject.SetActive(false);
			}
			else
			{
				// With a gem, the cards stay hidden until the gem animation reports through
				// GemAniPassed; without one the gate is opened at once.
				if (stageStartResult.gem != null)
				{
						captureMonsterGem.SetActive(true);
						captureMonsterGem.GetComponent<GainGemAniEventReceiver>().gem.SetGem(stageStartResult.gem, true);

						foreach (MonsterCard mc in captureMonsterCard)
						{
							mc.gameObject.SetActive(false);
						}

						while (!gemAniPassed)
						{
							yield return null;
						}
				}
				else
				{
					gemAniPassed = true;
				}

				foreach (MonsterCard mc in captureMonsterCard)
				{
					mc.gameObject.SetActive(true);
				}
			}

			if (Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && Constant.dailyEvent.isInTime)
			{
					expEventLabel.SetActive(true);
			}
			else
			{
					expEventLabel.SetActive(false);
			}

			captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().SceneManager = ingamePanel.SceneManager;

			SetButtonsEnable(false);
			// The score calculation request is not waited for; FINISH starts at once.
			StartCoroutine("CallCalculateCombatApi");
			stageStatus = StageStatus.FINISH;

			if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER && configBGM)
			{
					gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Raid/raid_ready_bgm");
					gameObject.GetComponent<AudioSource>().loop = true;
					gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
					gameObject.GetComponent<AudioSource>().Play();
			}
		}

		/// <summary>
		/// On a first tower run, while the re-hunt button is enabled and no charge popup or advice
		/// is up, runs a 10 s re-hunt countdown that disables the button at 0. Separately, once the
		/// NEW labels finish, starts the exp count and progress animation a single time.
		/// </summary>
		protected override void ProcessFinish()
		{
				if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER && towerRetryCount == 0 &&
					reHuntingButton.enabled && reHuntingButton.isEnabled && !isReHuntNepCharging && !smartAdvicePop)
				{
						if (smartAdvicePopEnd)
						{
								reHuntingButton.isEnabled = true;
								smartAdvicePopEnd = false;
								if (configSFX)
								{
										AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/towerCount"), transform.position);
								}
						}
						reHuntingTime -= Time.deltaTime;
						// With reHuntingTime at 10 the first tick comes once it drops to 9.0 or
						// below, when the ceiling 9 is less than the count of 10; ticks then
						// follow each second.
						if (reHuntingCount > 0 && Mathf.CeilToInt(reHuntingTime) < reHuntingCount)
						{
								reHuntingCount--;
								reHuntingCountLabel.text = reHuntingCount.ToString();
								reHuntingBackAnimator.PlayFromFrame(1);
								if (reHuntingCount == 0)
								{
										reHuntingButton.isEnabled = false;
								}
								// The counting sound plays only for the last ticks, counts 5 down
								// to 0.
								if (configSFX && reHuntingCount < 6)
								{
										AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/towerCount"), transform.position);
								}
						}
				}

				if (newLabelShowed == true)
				{
						player = SessionUtil.FindPlayer();

						expLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, combatResult.GetExp(), 0, 1.0f);

						// Below level 50 the bar slides from the old to the new progress percent,
						// times 0.01 to fit 0 to 1; the fourth argument is 1 instead of 0 when a
						// level-up is being shown.
						if (oldPlayer.level < 50)
						{
								if (!stageEndResult.levelup && !forceShowLevelup)
								{
										expProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1.0f);
										expProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate * 0.01f, player.levelupProgressRate * 0.01f, 1.0f, 0, true);
								}
								else
								{
										expProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1.0f);
										expProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate * 0.01f, player.levelupProgressRate * 0.01f, 1.0f, 1, true);
								}
						}
						else
						{
								// At level 50 the level shows red with a "Max Level" label and an
								// empty bar.
								levelLabel.color = new Color(1.0f, 0.0f, 0.0f);
								expProgressLabel.text = "Max Level";
								expProgressBar.sliderValue = 0;
						}

						if (configSFX)
						{
								expCountSound.Play();
						}

						newLabelShowed = false;
				}
		}

		/// <summary>
		/// Fail countdown of ten ticks one second apart, paused during a charge popup, smart advice
		/// or after exit. When the count hits 0 and the deck button is hidden, non-tower stages
		/// replace retry with the restage button and tower stages only disable retry.
		/// </summary>
		protected override void ProcessFail()
		{
				if (retryCount > 0 && !isNepCharging && !smartAdvicePop && !failExitClicked)
				{
						// The first frame after advice closes turns retry back on and restarts the
						// countdown sound.
						if (smartAdvicePopEnd)
						{
								retryButton.isEnabled = true;
								if (configSFX)
								{
										defeatCountDownSound.Play();
								}
								smartAdvicePopEnd = false;
						}
						retryTime -= Time.deltaTime;
						if (retryCount > 0 && Mathf.CeilToInt(retryTime) < retryCount)
						{
								retryCount--;
								retryCountLabel.text = retryCount.ToString();
								retryBackAnimator.PlayFromFrame(1);
								if (retryCount == 0 && !deckSettingButton.activeSelf)
								{
										if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
										{
												retryButton.gameObject.SetActive(false);
												reStageButton.SetActive(true);
												reStageButton.GetComponent<UIImageButton>().isEnabled = true;
										}
										else
										{
												retryButton.isEnabled = false;
										}
								}
						}
				}
		}

		/// <summary>
		/// Refills the player HP bar at one bar per second, then sets HP to the maximum through
		/// integrity and starts the round again through StageBegin.
		/// </summary>
		protected override void ProcessRetryWait()
		{
				if (playerHpBar.sliderValue != 1.0f)
				{
						playerHpBar.sliderValue = Mathf.Min(playerHpBar.sliderValue + Time.deltaTime, 1.0f);
				}

				if (playerHpBar.sliderValue == 1.0f)
				{
						GetPlayerCombatStat().SetCurrentHp(integrity, GetPlayerCombatStat().GetMaxHp());
						ShowPlayerHpLabel();
						ShowPlayerHpLabel();
						stageStatus = StageStatus.NONE;
						StartCoroutine("StageBegin", 0.0f);
				}
		}

		/// <summary>
		/// Starts the count animations for the time, combo and clear bonuses. The combo rate is cut
		/// to one decimal of percent: 0.12345 becomes (int)123.45 / 10 = 12.3, shown as +12.3%.
		/// </summary>
		private void ResultPaperActive()
		{
				if (configSFX)
				{
						expCountSound.Play();
				}

				timeBonusScoreLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, combatResult.GetTimeBonusScore(), 0, 1.0f);
				comboBonusScoreLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, "+", (int)(combatResult.GetComboBonusScoreRate() * 1000f) / 10f, "%", 1, 1.0f);
				clearBonusScoreLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, "+", (float)combatResult.GetClearBonusScoreRate(), "%", 1, 1.0f);
		}

		/// <summary>
		/// Waits 1.5 s, shows any level-up without closing it, sends mission counts and, for a
		/// level change from 5 to 6, smart advice. After waiting out advice and the market-link
		/// flow it either leaves the scene (noLoading false) or restages after 1 s (noLoading
		/// true).
		/// </summary>
		private IEnumerator FailExpShowEnd(bool noLoading)
		{
				yield return new WaitForSeconds(1.5f);
				if (stageEndResult.levelup)
				{
						yield return StartCoroutine("ShowLevelUp", true);
				}
				StartCoroutine("CallMissionCountApi");

				if (SessionUtil.FindPlayer().level == 6 && oldPlayer.level == 5)
				{
						smartAdvicePop = ingamePanel.SceneManager.SmartAdviceOnCombatResult(combatResult);
				}
				// Without advice, a leftover reviewSASComback is cleared so the wait below does
				// not hold on it.
				if (!smartAdvicePop)
				{
						reviewSASComback = false;
				}

				while (smartAdvicePop || reviewSASComback )
				{
						yield return null;
				}

				if (!noLoading)
				{
						ingamePanel.SceneManager.ResetPanelHistory();
						// Tower stages return to the theme scene; others go back with the combat
						// result.
						if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
						{
								ingamePanel.SceneManager.GoBack(combatResult);
						}
						else
						{
								ingamePanel.SceneManager.GoToScene("theme");
						}
				}				
				else
				{
						yield return new WaitForSeconds(1.0f);

						levelUpPanel.SetActive(false);
						ReStage();
				}
		}

		public void CountSoundOff()
		{
				if (configSFX)
				{
						expCountSound.Stop();
				}
		}

		/// <summary>
		/// Completion callback of the bait smoke; hides the smoke once it finishes.
		/// </summary>
		public void BaitAnimatorEnd(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
		{
				baitSmokeAnimator.gameObject.SetActive(false);
		}

		public void DefeatCardShowEnd()
		{
				deadMonsterCard.gameObject.SetActive(false);
		}

		/// <summary>
		/// Hides the bait objects and takes one from the local count of the bait product matching
		/// the stage's bait number.
		/// </summary>
		public void ThrowBaitEnd()
		{
				baitObject.SetActive(true);
				baitObject.SetActive(false);
				baitPanel.SetActive(false);

				BaitProduct currentBait = ingamePanel.stageParam.stage.baitProducts.Find(x => x.baitNum == ingamePanel.stageParam.BaitNum);
				currentBait.amount -= 1;
		}

		public void PlayRageSound(bool val)
		{
				if (configSFX)
				{
						AudioSource.PlayClipAtPoint(rageWarnSoundOneShot, transform.position);
						rageWarnSound.Play();
				}
		}

		/// <summary>
		/// Waits 0.5 s after the defeat card appears, then plays the card-pop clip for its rarity:
		/// rarity 3 or lower uses index 0, higher uses index 1.
		/// </summary>
		public IEnumerator PlayLargeCardPopSound()
		{
				yield return new WaitForSeconds(0.5f);
				int index = (int)deadMonsterCard.Enemy.monsterRarity <= 3 ? 0 : 1;
				if (configSFX)
				{
						AudioSource.PlayClipAtPoint(largeCardPop[index], transform.position);
				}
		}
		#region Capture Monster
		/// <summary>
		/// Opens the info popup for the first captured card; the capture panel's box collider is
		/// enabled while it is open and CaptureMonsterInfoOff turns it off again.
		/// </summary>
		public void CaptureCard1Click()
		{
				captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().Monster = captureMonsterCard[0].Monster;
				captureMonsterInfoPanel.SetActive(true);
				captureMonsterInfoCard.GetComponent<MonsterCard>().Monster = captureMonsterCard[0].Monster;
				captureMonsterInfoCard.SetActive(true);
				captureMonsterPanel.GetComponent<BoxCollider>().enabled = true;
		}

		public void CaptureCard2Click()
		{
				captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().Monster = captureMonsterCard[1].Monster;
				captureMonsterInfoPanel.SetActive(true);
				captureMonsterInfoCard.GetComponent<MonsterCard>().Monster = captureMonsterCard[1].Monster;
				captureMonsterInfoCard.SetActive(true);
				captureMonsterPanel.GetComponent<BoxCollider>().enabled = true;
		}

		public void CaptureCard3Click()
		{
				captureMonsterInfoPanel.GetComponent<MonsterInfoPanel>().Monster = captureMonsterCard[2].Monster;
				captureMonsterInfoPanel.SetActive(true);
				captureMonsterInfoCard.GetComponent<MonsterCard>().Monster = captureMonsterCard[2].Monster;
				captureMonsterInfoCard.SetActive(true);
				captureMonsterPanel.GetComponent<BoxCollider>().enabled = true;
		}

		/// <summary>
		/// Closes the info popup and turns off the capture panel's collider.
		/// </summary>
		public void CaptureMonsterInfoOff()
		{
				captureMonsterInfoPanel.SetActive(false);
				captureMonsterInfoCard.SetActive(false);
				captureMonsterPanel.GetComponent<BoxCollider>().enabled = false;
		}
		#endregion

		/// <summary>
		/// On return to the foreground (pause false) after the market-link flow, requests the
		/// reward and shows its popup, whose OK clears the flag. Also on return, pauses the combat
		/// unless in the tutorial, after the end, while loading, finished or failing, or when a
		/// pause or help panel is already up.
		/// </summary>
		private void OnApplicationPause(bool pause)
		{
				if (reviewSASComback && !pause)
				{
						StartCoroutine("CallRewardCommentEventApi");

						ingamePanel.SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "REVIEW_EVENT_REWARD", () =>
						{
								reviewSASComback = false;
						}, null);
				}
				if (!isTutorial && !isCombatEnd && stageStatus != StageStatus.LOADING && stageStatus != StageStatus.FINISH &&
					stageStatus != StageStatus.FAIL && stageStatus != StageStatus.FAIL_WAIT && pause == false && 
					pausePanel.activeSelf == false && firstCombatHelperPanel.activeSelf == false)
				{
						Pause();
				}
		}

		/// <summary>
		/// Turns off all focus markers, then turns on the one at index; index must be inside
		/// failMonsterFocus.
		/// </summary>
		public void FailMonsterFocusOn(int index)
		{
			foreach (GameObject go in failMonsterFocus)
			{
				go.SetActive(false);
			}
			failMonsterFocus[index].SetActive(true);
		}

		public void MonsterSkillEffectEnd()
		{
				monsterSkillEffect.SetActive(false);
				rageWarnSound.Stop();
		}

		public void DefenceCutSceneEnd()
		{
				defenceCutScenePanel.SetActive(false);
		}

		private void LevelChange()
		{
				levelLabel.text = player.level.ToString();
		}

		/// <summary>
		/// Rolls damage uniformly between 90% and 110% of enemy attack, scales it by damagePercent
		/// and rounds twice: a roll of 104.6 gives 105, and 105 × 0.5 = 52.5 rounds to 52. A
		/// critical hit adds damage times the critical factor, so 52 with a factor of 0.5 becomes
		/// 78. The first hit outside towers also opens the damage help pause once, and zero HP
		/// calls PlayerDead.
		/// </summary>
		public override void DamageToPlayer(bool isCritical, float damagePercent)
		{
				if (wasCallCoroutineStageResult == false)
				{
						playerHpBarHighLight.Warning();
				
						int receiveDamage;
						
						if (!cheatPlayerInvincible)
						{
								receiveDamage = Mathf.RoundToInt(UnityEngine.Random.Range(enemyCombatStat.GetAttackPower() * 0.9f, enemyCombatStat.GetAttackPower() * 1.1f));
								receiveDamage = Mathf.RoundToInt(receiveDamage * damagePercent);
						}
						else
						{
								receiveDamage = 0;
						}
						
						// An Invincibility option zeroes the hit when a slot holds an active
						// skill_icon_15 or any skill_icon_46, and flashes that buff icon.
						for (int i = 0; i < skillOpt.Count; i++)
						{
								if (skillOpt[i] == "Invincibility")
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
										break;
								}
						}

						if (isCritical == true)
						{
							playerCombatStat.ModifyHp(integrity, Mathf.RoundToInt(receiveDamage + receiveDamage * enemyCombatStat.GetCriticalFactor()) * -1);
						}
						else
						{
							playerCombatStat.ModifyHp(integrity, receiveDamage * -1);
						}
						ShowPlayerHpLabel();

						// The damage help shows at most once; the local flag is set before telling
						// the server so later hits skip it.
						if (stageStartResult.showDamageTutorial == false && ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
						{
								FirstCombatHelpPause();

								stageStartResult.showDamageTutorial = true;
								StartCoroutine(CallDamageTutorialEndApi());
						}

						if (playerCombatStat.GetCurrentHp(integrity) == 0)
						{
							PlayerDead();
						}
				}
		}

		/// <summary>
		/// Fixed damage from skills or debug use. Invincibility zeroes it; the debug invincibility
		/// flag skips the HP change entirely. Zero HP calls PlayerDead.
		/// </summary>
		public override void DamageToPlayer(int damage)
		{
				if (wasCallCoroutineStageResult == false)
				{
						playerHpBarHighLight.Warning();

						int receiveDamage = damage;
						for (int i = 0; i < skillOpt.Count; i++)
						{
								if (skillOpt[i] == "Invincibility")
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
										break;
								}
						}
						if (!cheatPlayerInvincible)
						{
								playerCombatStat.ModifyHp(integrity, receiveDamage * -1);
						}
						ShowPlayerHpLabel();

						if (playerCombatStat.GetCurrentHp(integrity) == 0)
						{
							PlayerDead();
						}
				}
		}
	
		/// <summary>
		/// Runs once per combat, guarded by wasCallCoroutineStageResult. With an unused Revive
		/// option, restores HP to max × buffEffectStat, e.g. 2000 × 0.5 = 1000 after truncation,
		/// resets pads, changes phase and restarts the round after 1 s. Otherwise shows GAME OVER
		/// and starts the result.
		/// </summary>
		protected override void PlayerDead()
		{
				if (wasCallCoroutineStageResult == false)
				{
						// The guard stays set through a revive until StageBegin clears it, so hits
						// during the restart are ignored.
						wasCallCoroutineStageResult = true;

						combatStat.EndCombat();
						stageStatus = StageStatus.NONE;
						ResetSkill(false);
						SetButtonsEnable(false);
						padTouchPossible = false;

						if (reviveUsed == false)
						{
								for (int i = 0; i < skillOpt.Count; i++)
								{
										if (skillOpt[i] == "Revive")
										{
												for (int j = 0; j < 3; j++)
												{
														if (combatSkills[j].GetIconSpriteName() == "skill_icon_32")
														{
																if (reviveUsed)
																{
																		skillButtons[j].GetComponent<SkillButtonScript>().UsedMarkOn();
																}
																else
																{
																		reviveUsed = true;
																		ButtonUsedMark("skill_icon_32");

																		combatSkills[j].PlayPreEffect();
																		ReleaseSkillOption("Revive");
																		GetPlayerCombatStat().SetCurrentHp(integrity, (int)(GetPlayerCombatStat().GetMaxHp() * combatSkills[j].combatSkill.buffEffectStat));
																		playerHpBar.sliderValue = 1;
																		ShowPlayerHpLabel();
																		playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + ((int)(GetPlayerCombatStat().GetMaxHp() * combatSkills[j].combatSkill.buffEffectStat)).ToString());
																		foreach (Pad pad in padsList)
																		{
																				pad.Init();
																		}
																		combatStat.PhaseChange();
																		StartCoroutine("StageBegin", 1.0f);

																		playerBuffIconPanel.GetComponent<BuffIconManager>().SendMessage("ResetBuffIcon", "skill_icon_32");

																		return;
																}
														}
												}
										}
								}
						}
						if (configSFX)
						{
							AudioSource.PlayClipAtPoint(HitSound[3], transform.position);
						}

						fadePanel3D.SetActive(true);
						ingamePanel.SceneManager.Popup<BannerText>("BannerText").ShowBanner("GAME OVER", true);

						StartCoroutine("ProcessStageResult");
				}
		}

		#region DamageToEnemyType
		/// <summary>
		/// Rolls 90% to 110% of player attack; a monster Invincibility option or the debug flag
		/// makes it 0. A critical hit adds damage times the critical factor, so 200 with 0.5
		/// becomes 300. During offence, buff icons for skill_icon_19, 39, 03 and 36 in skillOpt
		/// flash. Ends with MonsterDead to check rage and death.
		/// </summary>
		public override void DamageToEnemy(bool isCritical)
		{
				if (wasCallCoroutineStageResult == false)
				{
						enemyHpBarHighLight.Warning();

						monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
						monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
						monsterMoveManager.Shaking();
						if (configSFX)
						{
								AudioSource.PlayClipAtPoint(audioClipMonsterHit, gameObject.transform.position);
						}
						
						int damge;
						if ((int)combatStat.GetCurrentPhase() == (int)Phase.OFFENCE)
						{
								for (int i = 0; i < skillOpt.Count; i++)
								{
										if (skillOpt[i] == "skill_icon_19")
										{
												playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_19");
										}
										if (skillOpt[i] == "skill_icon_39")
										{
												playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_39");
										}
										if (skillOpt[i] == "skill_icon_03")
										{
												playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_03");
										}
										if (skillOpt[i] == "skill_icon_36")
										{
												playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_36");
										}
								}
						}

						bool isInvincible = false;
						for (int i = 0; i < monsterSkillOpt.Count; i++)
						{
								if (monsterSkillOpt[i] == "Invincibility")
								{
										isInvincible = true;
										enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
										break;
								}
						}

						if (isInvincible == false)
						{
								if (!cheatEnemyInvincible)
								{
										damge = Mathf.RoundToInt(UnityEngine.Random.Range(playerCombatStat.GetAttackPower() * 0.9f, playerCombatStat.GetAttackPower() * 1.1f));
								}
								else
								{
										damge = 0;
								}
						}
						else
						{
								damge = 0;
						}

						int finalDamage;

						if (isCritical)
						{
							finalDamage = Mathf.RoundToInt(damge + damge * playerCombatStat.GetCriticalFactor());
							enemyCombatStat.ModifyHp(integrity, finalDamage * -1);
						}
						else
						{
							finalDamage = damge;
							enemyCombatStat.ModifyHp(integrity, damge * -1);
						}

						ShowEnemyHpLabel();

						CreateMonsterDamageLabel(finalDamage, isCritical, false);

						MonsterDead();
				}
		}

		/// <summary>
		/// Fixed damage that still plays the hit effects; invincibility or the debug flag shows a 0
		/// label and leaves HP unchanged.
		/// </summary>
		public override void DamageToEnemy(int damage)
		{
				if (wasCallCoroutineStageResult == false)
				{
						enemyHpBarHighLight.Warning();

						monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
						monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
						monsterMoveManager.Shaking();
						if (configSFX)
						{
								AudioSource.PlayClipAtPoint(audioClipMonsterHit, gameObject.transform.position);
						}

						bool isInvincible = false;
						for (int i = 0; i < monsterSkillOpt.Count; i++)
						{
								if (monsterSkillOpt[i] == "Invincibility")
								{
										isInvincible = true;
										enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
										break;
								}
						}

						if (isInvincible == false)
						{
								if (!cheatEnemyInvincible)
								{
										enemyCombatStat.ModifyHp(integrity, damage * -1);
										CreateMonsterDamageLabel(damage, false, false);
								}
								else
								{
										CreateMonsterDamageLabel(0, false, false);
								}
						}
						else
						{
								CreateMonsterDamageLabel(0, false, false);
						}

						ShowEnemyHpLabel();

						MonsterDead();
				}
		}

		/// <summary>
		/// Same as DamageToEnemy(int) without the hit effects or damage label.
		/// </summary>
		public override void DamageToEnemyNoEffect(int damage)
		{
			if (wasCallCoroutineStageResult == false)
			{
					bool isInvincible = false;
					for (int i = 0; i < monsterSkillOpt.Count; i++)
					{
							if (monsterSkillOpt[i] == "Invincibility")
							{
									isInvincible = true;
									enemyBuffIconPanel.GetComponent<BuffIconManager>().ActivateBuffIconEffect("skill_icon_15");
									break;
							}
					}

					if (isInvincible == false)
					{
							if (!cheatEnemyInvincible)
							{
									enemyCombatStat.ModifyHp(integrity, damage * -1);
							}
					}

					ShowEnemyHpLabel();

					MonsterDead();
			}
		}
		#endregion

		/// <summary>
		/// Called after each enemy hit while monsterLive is set. Rage fires once for each of the
		/// 75%, 60% and 50% thresholds, but only while HP is above 30%: a hit from 80% to 40% fires
		/// all three in one call, while a hit from 80% to 20% fires none. At 0 HP the combat ends
		/// and the turn is marked won.
		/// </summary>
		protected override void MonsterDead()
		{
				if (monsterLive)
				{
						if ((float)enemyCombatStat.GetCurrentHp(integrity) / (float)enemyCombatStat.GetMaxHp() > 0.3f)
						{
								if ((float)enemyCombatStat.GetCurrentHp(integrity) / (float)enemyCombatStat.GetMaxHp() < 0.75f && enemyRageCheck[0] == false)
								{
										enemyRageCheck[0] = true;
										monsterRage.Rage();
								}
								if ((float)enemyCombatStat.GetCurrentHp(integrity) / (float)enemyCombatStat.GetMaxHp() < 0.6f && enemyRageCheck[1] == false)
								{
										enemyRageCheck[1] = true;
										monsterRage.Rage();
								}
								if ((float)enemyCombatStat.GetCurrentHp(integrity) / (float)enemyCombatStat.GetMaxHp() < 0.5f && enemyRageCheck[2] == false)
								{
										enemyRageCheck[2] = true;
										monsterRage.Rage();
								}
						}

						if (enemyCombatStat.GetCurrentHp(integrity) == 0)
						{
								monsterLive = false;
								if (configSFX)
								{
										AudioSource.PlayClipAtPoint(ComboSound[1], transform.position);
										// A kill with less than 3 s left on the main clock plays
										// an extra combo sound.
										if (combatTime < 3)
										{
												AudioSource.PlayClipAtPoint(tenUnitsComboSound[5], transform.position);
										}
								}

								fadePanel3D.SetActive(true);
								timeWarningSprite.GetComponent<WarningScript>().StopWarning();

								combatStat.EndCombat();
								stageResult.result[turn - 1] = true;

								ResetSkill(false);
								SetButtonsEnable(false);

								padTouchPossible = false;

								// The third kill finishes the stage and starts the result once;
								// earlier kills reset the rage flags and go to DEFEAT_MONSTER.
								if (turn == 3)
								{
										// Game Finish
										if (wasCallCoroutineStageResult == false)
										{
												stageStatus = StageStatus.NONE;
												beforeStatus = StageStatus.NONE;

												wasCallCoroutineStageResult = true;
												monsterMoveManager.monsterState = MonsterMoveManager.MonsterState.LAST_MONSTER_DEAD;

												winning = true;

												combatResult.Win();

												StartCoroutine("ProcessStageResult");
										}
								}
								else
								{
										for (int i = 0; i < enemyRageCheck.Count; i++)
										{
												enemyRageCheck[i] = false;
										}
										stageStatus = StageStatus.DEFEAT_MONSTER;
										beforeStatus = StageStatus.DEFEAT_MONSTER;
								}
						}
				}
		}

		/// <summary>
		/// Removes the given option from itemOpt.
		/// </summary>
		public override void ReleaseItemOption(string opt)
		{
				for (int i = 0; i < itemOpt.Count; i++)
				{
						if (itemOpt[i] == opt)
						{
								itemOpt.Remove(opt);
						}
				}
		}

		public override void ChangeDeck(DeckType type)
		{
		}

		/// <summary>
		/// Ignored once the result coroutine has started. Unless a resume countdown is running,
		/// stores the state to return to: a running skill effect keeps its own previous state in
		/// secondBeforeStatus, and other states first freeze the pads. Then it freezes the camera,
		/// skill buttons, monster, missiles, pads and looping skill sounds.
		/// </summary>
		public override void Pause()
		{
				if (wasCallCoroutineStageResult == false)
				{
						isPause = true;
						pauseButton.SetActive(false);
						SetButtonsEnable(false);
						padTouchPossible = false;

						resumeWaitCountDown.SetActive(false);

						// During a resume countdown beforeStatus already holds the state paused
						// earlier, so it is kept.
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

						// Camera & Skill Animations
						camera3D.GetComponent<CameraShake>().Pause();

						foreach(GameObject item in skillButtons)
						{
								item.GetComponent<SkillButtonScript>().pause = true;
						}

						// Monster Animations
						monsterMoveManager.pause = true;

						foreach (GameObject missile in monsterMoveManager.monsterMissileList)
						{
								missile.GetComponent<MonsterMissile>().Pause();
								missile.GetComponent<ParticleSystem>().Pause();
						}
						foreach (GameObject pos in monsterMoveManager.missileBreakAnimators)
						{
								if (pos.activeSelf)
								{
										pos.GetComponent<MissileBreakAnimator>().Pause();
								}
						}
						foreach (GameObject playerMissile in monsterMoveManager.playerMissileList)
						{
								if (playerMissile.activeSelf == true)
								{
										playerMissile.GetComponent<PlayerMissile>().Pause();
										playerMissile.GetComponent<ParticleSystem>().Pause();
								}
						}

						// Pad Animations
						foreach (Pad pad in padsList)
						{
								pad.Pause();
						}

						if (configSFX)
						{
								for (int i = 0; i < combatSkills.Count; i++)
								{
										if (combatSkills[i].IsActive() && combatSkills[i].skillSoundSource != null)
										{
												if ((combatSkills[i].skillSoundSource).loop == true)
												{
														(combatSkills[i].skillSoundSource).Stop();
												}
										}
								}
						}

						if (killCheatCountLeft > 4)
						{
								cheatButton.SetActive(true);
						}
				}
		}

		/// <summary>
		/// Same freeze as Pause but without the result guard, showing the first-combat help panel
		/// instead of the pause and fade panels; Resume closes it.
		/// </summary>
		public void FirstCombatHelpPause()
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

				firstCombatHelperPanel.SetActive(true);

				// Camera & Skill Animations
				camera3D.GetComponent<CameraShake>().Pause();

				foreach (GameObject item in skillButtons)
				{
						item.GetComponent<SkillButtonScript>().pause = true;
				}

				// Monster Animations
				monsterMoveManager.pause = true;

				foreach (GameObject missile in monsterMoveManager.monsterMissileList)
				{
						missile.GetComponent<MonsterMissile>().Pause();
						missile.GetComponent<ParticleSystem>().Pause();
				}
				foreach (GameObject pos in monsterMoveManager.missileBreakAnimators)
				{
						if (pos.activeSelf)
						{
								pos.GetComponent<MissileBreakAnimator>().Pause();
						}
				}
				foreach (GameObject playerMissile in monsterMoveManager.playerMissileList)
				{
						if (playerMissile.activeSelf == true)
						{
								playerMissile.GetComponent<PlayerMissile>().Pause();
								playerMissile.GetComponent<ParticleSystem>().Pause();
						}
				}

				// Pad Animations
				foreach (Pad pad in padsList)
				{
						pad.Pause();
				}

				if (configSFX)
				{
						for (int i = 0; i < combatSkills.Count; i++)
						{
								if (combatSkills[i].IsActive() && combatSkills[i].skillSoundSource != null)
								{
										if ((combatSkills[i].skillSoundSource).loop == true)
										{
												(combatSkills[i].skillSoundSource).Stop();
										}
								}
						}
				}

				if (killCheatCountLeft > 4)
				{
						cheatButton.SetActive(true);
				}
		}

		/// <summary>
		/// Starts the 3-2-1 resume countdown and hides the pause and help panels;
		/// ProcessResumeCountDown restores the paused state when it ends.
		/// </summary>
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
				firstCombatHelperPanel.SetActive(false);

				stageStatus = StageStatus.RESUME_WAIT_COUNTDOWN;
		}

		/// <summary>
		/// The label steps from 3 to 2 once under 2.1 s remain, to 1 under 1.4 s and to GO! under
		/// 0.7 s, each with a tween and sound. When the time is spent it returns to beforeStatus,
		/// resumes pads unless a skill effect was running, restarts animations, missiles and
		/// looping sounds, and hides the debug UI.
		/// </summary>
		protected override void ProcessResumeCountDown()
		{
				if (resumeWaitTime > 0)
				{
						switch (resumeWaitCount)
						{
								case 3:
										if (resumeWaitTime < 2.1f)
										{
												resumeWaitCount--;
												resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "2";
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);
												if (configSFX)
												{
														AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
												}
										}
										break;
								case 2:
										if (resumeWaitTime < 1.4f)
										{
												resumeWaitCount--;
												resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "1";
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);
												if (configSFX)
												{
														AudioSource.PlayClipAtPoint(resumeCountSound, transform.position);
												}
										}
										break;
								case 1:
										if (resumeWaitTime < 0.7f)
										{
												resumeWaitCount--;
												resumeWaitCountDown.GetComponentInChildren<UILabel>().text = "GO!";
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Reset();
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Reset();
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenScale>().Play(true);
												resumeWaitCountDown.transform.FindChild("Label").GetComponent<TweenAlpha>().Play(true);
												if (configSFX)
												{
														AudioSource.PlayClipAtPoint(ComboSound[1], transform.position);
												}
										}
										break;

								default:
										break;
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
						foreach (GameObject item in skillButtons)
						{
								item.GetComponent<SkillButtonScript>().pause = false;
						}

						// Monster Animations
						monsterMoveManager.pause = false;

						foreach (GameObject missile in monsterMoveManager.monsterMissileList)
						{
								missile.GetComponent<MonsterMissile>().Resume();
								missile.GetComponent<ParticleSystem>().Play();
						}

						foreach (GameObject pos in monsterMoveManager.missileBreakAnimators)
						{
								if (pos.activeSelf)
								{
										pos.GetComponent<MissileBreakAnimator>().Resume();
								}
						}
						foreach (GameObject playerMissile in monsterMoveManager.playerMissileList)
						{
								if (playerMissile.activeSelf == true)
								{
										playerMissile.GetComponent<PlayerMissile>().Resume();
										playerMissile.GetComponent<ParticleSystem>().Play();
								}
						}

						// Pad Animations
						foreach (Pad pad in padsList)
						{
								pad.Resume();
						}

						if (configSFX)
						{
								for (int i = 0; i < combatSkills.Count; i++)
								{
										if (combatSkills[i].IsActive() && combatSkills[i].skillSoundSource != null)
										{
												if ((combatSkills[i].skillSoundSource).loop == true)
												{
														(combatSkills[i].skillSoundSource).Play();
												}
										}
								}
						}

						cheatButton.SetActive(false);
						if (cheatPanel.activeSelf)
						{
								cheatPanel.SetActive(false);
						}
				}
		}

		/// <summary>
		/// Leaving from the pause menu counts as giving up; mission counts are still sent before
		/// leaving the scene.
		/// </summary>
		public override void PauseExit()
		{
				combatResult.giveUp = true;
				StartCoroutine("CallMissionCountApi");

				ingamePanel.SceneManager.ResetPanelHistory();

				if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
				{
						ingamePanel.SceneManager.GoBack(combatResult);
				}
				else
				{
						ingamePanel.SceneManager.GoToScene("theme");
				}
		}

		/// <summary>
		/// Restage after failure: disables the fail buttons and stores exp. Past turn 1 the exp
		/// panel counts up and FailExpShowEnd(true) restages afterwards; on turn 1 mission counts
		/// are sent and the restage happens at once.
		/// </summary>
		public void ReStageExit()
		{
				combatResult.reStage = true;

				if (configSFX)
				{
						defeatCountDownSound.Stop();
				}
				failExitButton.isEnabled = false;
				reStageButton.GetComponent<UIImageButton>().isEnabled = false;
				beforeStageButton.GetComponent<UIImageButton>().isEnabled = false;
				
				for (var i = 0; i < 3; i++)
				{
					combatResult.SetExp(i, stageEndResult.gainedXp[i]);
				}

				if (turn > 1)
				{
					// Exp & Levelup Process
					failMidLineLabel.text = Localization.Localize("INGAME_FAIL_TITLE_EXP");
					failExpPanel.SetActive(true);
					if (Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && Constant.dailyEvent.isInTime)
					{
						expEventLabelToFail.SetActive(true);
					}
					else
					{
						expEventLabelToFail.SetActive(false);
					}
					failPanelMonsterGrid.SetActive(false);
					failExpLevelLabel.text = player.level.ToString();
					failExpLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, combatResult.GetExp(), 0, 1.0f);

					if (oldPlayer.level == 50)
					{
						failExpLevelLabel.color = new Color(1.0f, 0.0f, 0.0f);
						failExpProgressLabel.text = "Max Level";
						failExpProgressBar.sliderValue = 0;
					}
					else if (!stageEndResult.levelup)
					{
						failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1.0f);
						failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate * 0.01f, player.levelupProgressRate * 0.01f, 1.0f, 0, true);
					}
					else
					{
						failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1.0f);
						failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate * 0.01f, player.levelupProgressRate * 0.01f, 1.0f, 1, true);
					}

					if (configSFX)
					{
						expCountSound.Play();
					}

					StartCoroutine("FailExpShowEnd", true);
				}
				else
				{
					StartCoroutine("CallMissionCountApi");
					ReStage();
				}
		}

		/// <summary>
		/// Moves to the previous stage: stage n becomes n - 1, while stage 1 of theme t becomes
		/// stage 5 of theme t - 1 and the background is reloaded. The exp display and restage then
		/// follow as in ReStageExit.
		/// </summary>
		public void BeforeStageExit()
		{
				combatResult.reStage = true;
				if (configSFX)
				{
						defeatCountDownSound.Stop();
				}

				failExitButton.isEnabled = false;
				reStageButton.GetComponent<UIImageButton>().isEnabled = false;
				beforeStageButton.GetComponent<UIImageButton>().isEnabled = false;
				retryButton.isEnabled = false;

				if (ingamePanel.stageParam.StageNum != 1)
				{
						combatResult.stageNum -= 1;
						ingamePanel.stageParam.stage.stageNum -= 1;
				}
				else
				{
						combatResult.themeNum = ingamePanel.stageParam.ThemeNum - 1;
						combatResult.stageNum = 5;

						ingamePanel.stageParam.stage.themeNum -= 1;
						ingamePanel.stageParam.stage.stageNum = 5;

						if (ingamePanel.stageParam.ThemeNum < 6)
						{
							string bgSpriteName = "IngameBgTheme" + ingamePanel.stageParam.ThemeNum + "_2";
							string bgSpriteNameOdd = "IngameBgTheme" + ingamePanel.stageParam.ThemeNum + "_1";
							UIAtlas bgSpriteAtlas = AssetBundleManager.getAssetBundleAtlas("background", bgSpriteName);
							UIAtlas bgSpriteAtlasOdd = AssetBundleManager.getAssetBundleAtlas("background", bgSpriteNameOdd);

							foreach (UISprite sprite in bgSprite)
							{
									sprite.atlas = bgSpriteAtlas;
									sprite.spriteName = bgSpriteName;

									if (ingamePanel.stageParam.hard)
									{
											sprite.color = ingamePanel.stageParam.ThemeNum < 4 ? new Color(1.0f, 0.7372549f, 0.7372549f, 1.0f) : new Color(1.0f, 0.5137255f, 0.5137255f, 1.0f);
									}
							}
							foreach (UISprite sprite in bgSpriteOdd)
							{
									sprite.atlas = bgSpriteAtlasOdd;
									sprite.spriteName = bgSpriteNameOdd;

									if (ingamePanel.stageParam.hard)
									{
											sprite.color = ingamePanel.stageParam.ThemeNum < 4 ? new Color(1.0f, 0.7372549f, 0.7372549f, 1.0f) : new Color(1.0f, 0.5137255f, 0.5137255f, 1.0f);
									}
							}

							bgColorEffect.SetOriginColor();
						}
				}

				for (var i = 0; i < 3; i++)
				{
					combatResult.SetExp(i, stageEndResult.gainedXp[i]);
				}
				if (turn > 1)
				{
					// Exp & Levelup Process
					failMidLineLabel.text = Localization.Localize("INGAME_FAIL_TITLE_EXP");
					failExpPanel.SetActive(true);
					if (Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && Constant.dailyEvent.isInTime)
					{
						expEventLabelToFail.SetActive(true);
					}
					else
					{
						expEventLabelToFail.SetActive(false);
					}
					failPanelMonsterGrid.SetActive(false);
					failExpLevelLabel.text = player.level.ToString();
					failExpLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, combatResult.GetExp(), 0, 1.0f);
				
					if (oldPlayer.level == 50)
					{
						failExpLevelLabel.color = new Color(1.0f, 0.0f, 0.0f);
						failExpProgressLabel.text = "Max Level";
						failExpProgressBar.sliderValue = 0;
					}
					else if (!stageEndResult.levelup)
					{
						failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1.0f);
						failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate * 0.01f, player.levelupProgressRate * 0.01f, 1.0f, 0, true);
					}
					else
					{
						failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1.0f);
						failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate * 0.01f, player.levelupProgressRate * 0.01f, 1.0f, 1, true);
					}

					if (configSFX)
					{
						expCountSound.Play();
					}

					StartCoroutine("FailExpShowEnd", true);
				}
				else
				{
					StartCoroutine("CallMissionCountApi");
					ReStage();
				}
		}

		/// <summary>
		/// Leaves after failure: stops the countdown and disables the buttons. Past turn 1 the exp
		/// panel counts up and FailExpShowEnd(false) leaves the scene; on turn 1 mission counts are
		/// sent and the scene is left at once.
		/// </summary>
		public void FailExit()
		{
				failExitClicked = true;

				if (configSFX)
				{
						defeatCountDownSound.Stop();
				}
				failExitButton.isEnabled = false;
				retryButton.isEnabled = false;
				beforeStageButton.GetComponent<UIImageButton>().isEnabled = false;
				
				for (var i = 0; i < 3; i++)
				{
					combatResult.SetExp(i, stageEndResult.gainedXp[i]);
				}

				if (turn > 1)
				{
					// Exp & Levelup Process
					failMidLineLabel.text = Localization.Localize("INGAME_FAIL_TITLE_EXP");
					failExpPanel.SetActive(true);
					if (Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && Constant.dailyEvent.isInTime)
					{
						expEventLabelToFail.SetActive(true);
					}
					else
					{
						expEventLabelToFail.SetActive(false);
					}
					failPanelMonsterGrid.SetActive(false);
					failExpLevelLabel.text = player.level.ToString();
					failExpLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, combatResult.GetExp(), 0, 1.0f);

					if (oldPlayer.level == 50)
					{
						failExpLevelLabel.color = new Color(1.0f, 0.0f, 0.0f);
						failExpProgressLabel.text = "Max Level";
						failExpProgressBar.sliderValue = 0;
					}
					else if (!stageEndResult.levelup)
					{
						failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1.0f);
						failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate * 0.01f, player.levelupProgressRate * 0.01f, 1.0f, 0, true);
					}
					else
					{
						failExpProgressLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, string.Empty, player.levelupProgressRate, "%", 0, 1.0f);
						failExpProgressBar.GetComponent<CommonSliderEffect>().StartSliding(oldPlayer.levelupProgressRate * 0.01f, player.levelupProgressRate * 0.01f, 1.0f, 1, true);
					}

					if (configSFX)
					{
						expCountSound.Play();
					}

					StartCoroutine("FailExpShowEnd", false);
				}
				else
				{
					StartCoroutine("CallMissionCountApi");
					ingamePanel.SceneManager.ResetPanelHistory();

					if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
					{
							ingamePanel.SceneManager.GoBack(combatResult);
					}
					else
					{
							ingamePanel.SceneManager.GoToScene("theme");
					}
				}
		}

		/// <summary>
		/// Disables the end buttons and leaves: towers go to the theme scene, other stages go back
		/// with the combat result.
		/// </summary>
		private void MoveStage()
		{
				combatEndConfirmButton.isEnabled = false;
				combatEndReStageButton.isEnabled = false;
				reHuntingButton.isEnabled = false;
				ingamePanel.SceneManager.ResetPanelHistory();

				if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
				{
						ingamePanel.SceneManager.GoBack(combatResult);
				}
				else
				{
						ingamePanel.SceneManager.GoToScene("theme");
				}
		}

		/// <summary>
		/// Waits 1.5 s after the re-hunt cost is shown, then calls ReStage again with the cost step
		/// marked as done.
		/// </summary>
		private IEnumerator TowerReHuntingCostDelay()
		{
				yield return new WaitForSeconds(1.5f);
				rehuntingPass = true;
				ReStage();
		}

		/// <summary>
		/// For a tower without rehuntingPass: needs 500 NEP (opens the charge popup if short),
		/// checks inventory space and whether combat is possible, takes the NEP and re-enters after
		/// 1.5 s. Otherwise it resets the panels: non-tower stages return to the stage ready panel,
		/// tower stages clear the UI and either restart directly after a re-hunt or show the tower
		/// panel.
		/// </summary>
		private void ReStage()
		{
				bgSpeed = 2.0f;
				camera3D.GetComponent<CameraShake>().SetOriginPosition(camera3D.GetComponent<CameraShake>().originPosition);

				if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER && !rehuntingPass)
				{
						Player player = SessionUtil.FindPlayer();
						if (!player.HasMoney(MoneyType.NEP, 500))
						{
								isReHuntNepCharging = true;
								ingamePanel.SceneManager.PopupChargeMoney(MoneyType.NEP, ReHuntNepPopupOk, ReHuntNepPopupCancel);
								return;
						}
						else
						{
								reHuntingButton.isEnabled = false;
								combatEndConfirmButton.isEnabled = false;
								// The re-hunt count rises before the inventory and stage checks,
								// which can still return.
								towerRetryCount++;

								if (InventoryData.CheckMonsterInventoryFull(() => ingamePanel.SceneManager.GoToScene("inventory")))
								{
										return;
								}

								if (!stageReadyDeckSelectPanel.GetParam().stage.possibleCombat)
								{
									ingamePanel.SceneManager.Popup<CommonPopup>("CommonPopup")
										.Show(
											CommonPopup.ButtonType.OK,
											"COULDNT_START_STAGE");
									return;
								}

								// Called with -500 for the re-hunt cost; the header then shows the
								// new NEP balance.
								player.TakTakMoney(MoneyType.NEP, -500);
								SceneManager.Instance.HeaderPanel.NepPanel.SetValue(player.nep);
								ingamePanel.SceneManager.HeaderPanel.AnimateLastChange();

								StartCoroutine("TowerReHuntingCostDelay");
						}
				}
				else
				{
						// Combo count is reset before the panels are torn down.
						ResetSkillCount();
						if (captureMonsterPanel.activeSelf)
						{
								captureMonsterDragPanel.ResetPosition();
								captureMonsterPanel.SetActive(false);
						}
						if (failPanel.activeSelf)
						{
								failMidLineLabel.text = Localization.Localize("INGAME_FAIL_TITLE");
								failExpPanel.SetActive(true);
								if (Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP && Constant.dailyEvent.isInTime)
								{
										expEventLabelToFail.SetActive(true);
								}
								else
								{
										expEventLabelToFail.SetActive(false);
								}
								failPanelMonsterGrid.SetActive(true);
								failExpPanel.SetActive(false);
								retryButton.isEnabled = true;
								retryButton.gameObject.SetActive(true);
								failExitButton.isEnabled = true;
								if (beforeStageButton.activeSelf)
								{
									beforeStageButton.GetComponent<UIImageButton>().isEnabled = true;
								}
								if (reStageButton.activeSelf)
								{
									reStageButton.SetActive(false);
								}
								failPanel.SetActive(false);
						}

						if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
						{
								ingamePanel.SceneManager.ResetPanelHistory();
								ingamePanel.SceneManager.ShowPanel("StageReadyPanel", ingamePanel.stageParam.stage, ingamePanel.stageParam.hard, true);

								// ==================== Panel Header Option =======================
								ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions()
								{
										BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
										MainVisible = true,
										NepVisible = true,
										TuneVisible = true,
								};
								ingamePanel.SceneManager.HeaderPanel.Options = ingamePanel.HeaderOptions;
								ingamePanel.SceneManager.ResetPanelHistory();
								ingamePanel.SceneManager.HeaderPanel.BackAction = () =>
								{
										ingamePanel.SceneManager.GoBack();
								};

								deckSettingButton.SetActive(true);
								fadePanel.SetActive(true);
						}
						else
						{
								fadePanel.SetActive(false);
								topPanel.SetActive(false);
								bottomPanel.SetActive(false);
								fadePanel3D.SetActive(false);

								playerBuffIconPanel.GetComponent<BuffIconManager>().AllReset();
								playerDebuffIconPanel.GetComponent<BuffIconManager>().AllReset();
								enemyBuffIconPanel.GetComponent<BuffIconManager>().AllReset();
								enemyDebuffIconPanel.GetComponent<BuffIconManager>().AllReset();

								if (towerRetryCount >= 1)
								{
										ReStageStart();
								}
								else
								{
										ingamePanel.SceneManager.ShowPanel("IngamePanel", "tower");
								}
						}
				}
		}

		/// <summary>
		/// Card-pop callbacks hide the deck setting button while a large card is open and show it
		/// again after.
		/// </summary>
		public void OnLargeCardPopBack()
		{
				deckSettingButton.SetActive(true);
		}

		public void OnLargeCardPopShow()
		{
				deckSettingButton.SetActive(false);
		}

		/// <summary>
		/// Start button on the restage deck panel. Checks player and stage, NEP for elixirs, TUNE
		/// for the fee plus elixirs (fee 5 with elixir cost 3 needs 8), inventories and whether
		/// combat is possible; each failure shows a popup and returns before any money is taken. It
		/// then copies choices and config into stageParam, saves the stage, takes the money and
		/// starts StartReStage.
		/// </summary>
		private void OnClickGoIngame()
		{
				var player = SessionUtil.FindPlayer();
				if (player == null || stageReadyDeckSelectPanel.GetParam().stage == null)
				{
						ingamePanel.SceneManager.Popup<CommonPopup>("CommonPopup")
							.Show(
									CommonPopup.ButtonType.OK,
									"DEBUG_MSG_2441");

						return;
				}

				if (stageReadyDeckSelectPanel.elixirNepPrice > 0)
				{
					if (!player.HasMoney(MoneyType.NEP, stageReadyDeckSelectPanel.elixirNepPrice))
					{
							ingamePanel.SceneManager.PopupChargeMoney(MoneyType.NEP, null, null);
							return;
					}
				}

				if (!player.HasMoney(MoneyType.TUNE, stageReadyDeckSelectPanel.GetParam().stage.playFee + stageReadyDeckSelectPanel.elixirTunePrice))
				{
					ingamePanel.SceneManager.PopupChargeMoney(MoneyType.TUNE, null, null);
					return;
				}

				// check inventory
				if (InventoryData.CheckGemInventoryFull(true, () => ingamePanel.SceneManager.GoToScene("gem")))
				{
						return;
				}

				if (InventoryData.CheckMonsterInventoryFull(() => ingamePanel.SceneManager.GoToScene("inventory")))
				{
						return;
				}

				if (!stageReadyDeckSelectPanel.GetParam().stage.possibleCombat)
				{
					ingamePanel.SceneManager.Popup<CommonPopup>("CommonPopup")
						.Show(
							CommonPopup.ButtonType.OK,
							"COULDNT_START_STAGE");
					return;
				}
				
				ingamePanel.stageParam.deckType = stageReadyDeckSelectPanel.DeckType;
				ingamePanel.stageParam.costNep = stageReadyDeckSelectPanel.elixirNepPrice + stageReadyDeckSelectPanel.GetParam().stage.playFeeNep;
				ingamePanel.stageParam.costTune = stageReadyDeckSelectPanel.GetParam().stage.playFee + stageReadyDeckSelectPanel.elixirTunePrice;

				// config check
				ingamePanel.stageParam.configBGM = configBGM = (bool?)Constant.Configuration("bgm") ?? false;
				ingamePanel.stageParam.configSFX = configSFX = (bool?)Constant.Configuration("sfx") ?? false;
				ingamePanel.stageParam.configVibrate = configVibrate = (bool?)Constant.Configuration("vibrate") ?? false;

				// Elixir order on the panel: 0 power, 1 HP, 2 shield, 3 time.
				ingamePanel.stageParam.elixirPower = stageReadyDeckSelectPanel.elixirs[0].Selected;
				ingamePanel.stageParam.elixirHp = stageReadyDeckSelectPanel.elixirs[1].Selected;
				ingamePanel.stageParam.elixirShield = stageReadyDeckSelectPanel.elixirs[2].Selected;
				ingamePanel.stageParam.elixirTime = stageReadyDeckSelectPanel.elixirs[3].Selected;
				
				ingamePanel.stageParam.bait = stageReadyDeckSelectPanel.GetParam().bait;
				ingamePanel.stageParam.stage = stageReadyDeckSelectPanel.GetParam().stage;

				// save latest stage
				stageReadyDeckSelectPanel.SaveStageInformation(player);

				if (stageReadyDeckSelectPanel.elixirNepPrice > 0)
				{
						player.TakTakMoney(MoneyType.NEP, -stageReadyDeckSelectPanel.elixirNepPrice);
						SceneManager.Instance.HeaderPanel.NepPanel.SetValue(player.nep);
				}
				player.TakTakMoney(MoneyType.TUNE, -stageReadyDeckSelectPanel.GetParam().stage.playFee - stageReadyDeckSelectPanel.elixirTunePrice);
				SceneManager.Instance.HeaderPanel.TunePanel.SetValue(player.tune, player.maxTune);

				// On the first tower run StartReStage(false) only hides the deck panel and sets
				// panelInit, which Start is waiting on; later runs restart directly.
				if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
				{
						if (towerRetryCount > 0)
						{
								rouletteShowEnd = false;
								ingamePanel.SceneManager.HeaderPanel.AnimateLastChange();
								StartCoroutine("StartReStage", true);
						}
						else
						{
								ingamePanel.SceneManager.HeaderPanel.AnimateLastChange();
								StartCoroutine("StartReStage", false);
						}
				}
				else
				{
						ingamePanel.SceneManager.HeaderPanel.AnimateLastChange();
						StartCoroutine("StartReStage", true);
				}
		}

		/// <summary>
		/// Blocks clicks for 1.5 s after closing the bait and loading popups, then either restarts
		/// the stage or releases the first tower run that Start is waiting on.
		/// </summary>
		private IEnumerator StartReStage(bool restart)
		{
			ingamePanel.SceneManager.RemovePopup("BuyBaitPopup");
			ingamePanel.SceneManager.RemovePopup("LoadingPopup");
			ingamePanel.SceneManager.EnableClick(false);
			yield return new WaitForSeconds(1.5f);
			ingamePanel.SceneManager.EnableClick(true);
			if (restart)
			{
				ReStageStart();
			}
			else
			{
				stageReadyDeckSelectPanel.gameObject.SetActive(false);
				deckSettingButton.SetActive(false);

				ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions();
				ingamePanel.SceneManager.HeaderPanel.Options = ingamePanel.HeaderOptions;
				ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(false);
				ingamePanel.SceneManager.HeaderPanel.BackAction = null;

				ingamePanel.panelInit = true;
			}
		}
	
		/// <summary>
		/// Hides the deck panel, clears the header and its back action, and runs
		/// ReStageStartSetting.
		/// </summary>
		private void ReStageStart()
		{
				stageReadyDeckSelectPanel.gameObject.SetActive(false);
				deckSettingButton.SetActive(false);

				ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions();
				ingamePanel.SceneManager.HeaderPanel.Options = ingamePanel.HeaderOptions;
				ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(false);
				ingamePanel.SceneManager.HeaderPanel.BackAction = null;

				fadePanel.SetActive(false);
				StartCoroutine(ReStageStartSetting());
		}

		private void CombatDeckSettingButtonClick()
		{
				ingamePanel.SceneManager.GoToScene("deck", ingamePanel.stageParam.hard);
		}

		/// <summary>
		/// Resets turn, timers, flags, labels, skills, items, cards, bait and monster visuals,
		/// makes a new CombatResult and CombatIntegrity, then sets LOADING and waits for a new
		/// begin request before rebuilding stageResult and combatResult. loadEnd is set only at the
		/// end, so ProcessLoading does not leave loading before the new stage exists.
		/// </summary>
		private IEnumerator ReStageStartSetting()
		{
				InitComboCount();
				levelUpShowTime = 4.0f;
				startTime = 1.0f;
				turn = 1;

				reviveUsed = false;

				combatTime = 0;
				combatTimeInt = 0;
				combatTimeLabel.text = combatTimeInt.ToString();
				bonusTime = 0;
				bonusTimeInt = 0;
				timeBonusSlider.sliderValue = 0;

				TimeBonusSetting(false, true);

				// Keeps ProcessInitStage from filling the player bar.
				HpBarSlidingWait = true;
				winning = false;
			
				wasCallCoroutineStageResult = false;

				roundLabel.text = turn.ToString();

				// Init Complete Result Process
				newLabelShowed = false;
				resultPaperPanel.SetActive(false);
				captureMonsterDragPanel.enabled = false;

				bestScoreFlag.SetActive(false);
				bestScoreHighLigt.SetActive(false);

				mapPieces.SetActive(false);

				forceShowLevelup = false;
				levelUpPanel.SetActive(false);

				isMonsterPop = false;
				monsterPoped = false;
				isDeadMonster = false;
				// Makes ProcessInitStage rebuild stats, skills and items for the new stage.
				needStageInit = true;
				isNextEnemyInit = false;

				hardSprite.SetActive(false);

				loadingPanel.SetActive(true);
				loadingFadeSprite.alpha = 1.0f;

				startMessage.SetActive(false);

				combatEndConfirmButton.isEnabled = false;
				combatEndReStageButton.isEnabled = false;
				reHuntingButton.isEnabled = false;

				padTouchPossible = false;

				// A fresh integrity object is made and combatResult bound to it; combatResult.Init
				// is run again after the begin request below.
				combatResult = null;
				combatResult = new CombatResult();
				integrity = null;
				integrity = new CombatIntegrity();

				integrity.Init();
				combatResult.Init(integrity);

				foreach (MonsterCard mc in captureMonsterCard)
				{
						mc.gameObject.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
						mc.gameObject.GetComponent<TweenPosition>().Reset();
				}
				gemAniPassed = false;
				monsterMoveManager.followingGem.SetActive(false);				
				captureMonsterGem.SetActive(false);
				captuerMonsterBottom.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

				bestCombatRecordLabel.text = "0";
				bestPlayerCombatRecordLabel.text = "0";
				clearBonusScoreLabel.text = "0";
				clearPadCountLabel.text = "0";
				clearTimeLabel.text = "00.00s";
				comboBonusScoreLabel.text = "0";
				failCountLabel.text = string.Empty;
				maxComboCountLabel.text = "0";
				maxPadCountLabel.text = "0";
				padClearPercentLabel.text = string.Empty;
				padClearTimeAverageLabel.text = string.Empty;
				sumScoreLabel.text = "0";
				timeBonusScoreLabel.text = "0";

				expLabel.text = "0";
				expProgressLabel.text = "0%";
				levelLabel.text = "0";
				expProgressBar.sliderValue = 0;

				for (int i = 0; i < newLabel.Count; i++)
				{
						newLabel[i].SetActive(false);
				}

				for (int i = 0; i < 3; ++i)
				{
						targetMark[i].SetActive(false);
				}

				for (int i = 0; i < enemyRageCheck.Count; ++i)
				{
						enemyRageCheck[i] = false;
				}

				// Passive skills drop their passives and others are deactivated before the slots
				// go back to three nulls for ProcessInitStage to fill.
				foreach (ISkill skill in combatSkills)
				{
						if (skill.IsPassiveSkill())
						{
								skill.RemovePassive();
						}
						else
						{
								skill.DeActivate();
						}
				}

				for (int i = 0; i < 3; i++)
				{
						skillButtons[i].GetComponent<SkillButtonScript>().ResetCoolTime();
						skillButtons[i].GetComponent<SkillButtonScript>().UsedMarkOff();
				}
				combatSkills.Clear();
				combatSkills.Add(null);
				combatSkills.Add(null);
				combatSkills.Add(null);

				skillOpt.Clear();

				foreach (ISkill item in itemList)
				{
						item.RemovePassive();
				}
				itemList.Clear();
				itemOpt.Clear();

				foreach (MonsterCard card in pauseMonsterCard)
				{
						card.gameObject.SetActive(false);
				}
				foreach (MonsterCard card in failMonsterCard)
				{
						card.gameObject.SetActive(false);
				}
				pauseGem.SetActive(false);
				pausePanelMonsterGrid.transform.localPosition = new Vector3(0, pausePanelMonsterGrid.transform.localPosition.y, pausePanelMonsterGrid.transform.localPosition.z);
				pausePanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;
				failGem.SetActive(false);
				failPanelMonsterGrid.transform.localPosition = new Vector3(0, failPanelMonsterGrid.transform.localPosition.y, failPanelMonsterGrid.transform.localPosition.z);
				failPanelMonsterGrid.GetComponent<UIGrid>().repositionNow = true;

				topPanel.SetActive(false);
				bottomPanel.SetActive(false);

				baitPanel.SetActive(true);
				baitHighlight.GetComponent<TweenScale>().Reset();
				baitHighlight.GetComponent<TweenRotation>().Reset();
				baitHighlight.GetComponent<TweenAlpha>().Reset();
				baitHighlight.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				baitPumping.GetComponent<TweenPosition>().Reset();
				baitPumping.transform.localPosition = originBaitPumpingPosition;
				baitPanel.GetComponent<TweenPosition>().Reset();

				// Bait icon naming matches Start: numbers below 10 are zero-padded to two digits.
				if (ingamePanel.stageParam.BaitNum > 0)
				{
						string baitSpriteName;
						if (ingamePanel.stageParam.BaitNum < 10)
						{
								baitSpriteName = "bait_icon_0" + ingamePanel.stageParam.BaitNum;
						}
						else
						{
								baitSpriteName = "bait_icon_" + ingamePanel.stageParam.BaitNum;
						}
						baitObject.GetComponent<UISprite>().spriteName = baitSpriteName;
						baitObject.SetActive(true);
				}
				else
				{
						baitPanel.SetActive(false);
						baitObject.SetActive(false);
				}

				player = SessionUtil.FindPlayer();
				oldPlayer = player;

				comboBonusSlider.sliderValue = 0;
				monsterRage = new MonsterRage();
				if (stageStartResult != null)
				{
						monsterRage.Init(this, player.tier);
				}
				monsterMoveManager.ReStart();
				monster2D.SetActive(true);
				monsterMoveManager.monsterShadow.SetActive(true);

				monster2D.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				monsterMoveManager.damageEffectAnimator.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				monster2D.transform.localScale = monsterOriginScale;
				monster2D.transform.localRotation = monsterOriginRotation;
				monsterMoveManager.damageEffectAnimator.transform.localScale = originMonsterDamageEffectScale;

				ingamePanel.SceneManager.ResetPanelHistory();

				loadEnd = false;
				stageStatus = StageStatus.LOADING;

				// On a tower the loading panel hides at once and the roulette wait counts as done.
				if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
				{
						yield return StartCoroutine("CallTowerStageBeginApi");

						SetAllUniqueEnemy();
						loadingPanel.SetActive(false);
						rouletteShowEnd = true;
				}
				else
				{
						yield return StartCoroutine("CallStageBeginApi");
				}

				// Turn results restart for the new stage play number.
				stageResult = new StageResult(ingamePanel.stageParam.ThemeNum, ingamePanel.stageParam.StageNum, stageStartResult.stagePlayNum);
				combatResult.Init(integrity);
				combatResult.themeNum = ingamePanel.stageParam.ThemeNum;
				combatResult.stageNum = ingamePanel.stageParam.StageNum;
				combatResult.hard = ingamePanel.stageParam.hard;
				combatResult.baitUsed = ingamePanel.stageParam.BaitNum != 0 || ingamePanel.stageParam.BaitNum == null;
				combatResult.giveUp = false;

				playerDecks = ingamePanel.SceneManager.Inventory.GetDeck(ingamePanel.stageParam.deckType);
				for (var i = 0; i < playerMonster.Count; i++)
				{
						Monster monster = playerDecks.Find(m => m.GetSlotNumber(ingamePanel.stageParam.deckType) == i + 1);
						if (monster != null)
						{
								playerMonster[i].Monster = monster;
								playerMonster[i].gameObject.SetActive(true);
						}
				}

				isCombatEnd = false;

				loadEnd = true;
		}

		public StageStatus GetStageStatus()
		{
			return stageStatus;
		}

		/// <summary>
		/// Builds the fail panel: adds the header under it if there is none (z -3), resets pads and
		/// skill used marks, restores the ten-tick countdown and hides the previous-stage button
		/// for theme 1 stage 1, hard stage 1 and tower stages. Plays the countdown sound when
		/// enabled.
		/// </summary>
		private void RetrySetting()
		{
				bgSpeed = 2.0f;
				if (ingamePanel.header == null)
				{
					ingamePanel.header = NGUITools.AddChild(failPanel, ingamePanel.CommonHeaderPrefab).GetComponent<CommonHeader>();
					Vector3 pos = ingamePanel.header.transform.localPosition;
					pos.z = -3.0f;
					ingamePanel.header.transform.localPosition = pos;
					ingamePanel.header.Options = ingamePanel.headerOption;
				}
				timeWarningSprite.GetComponent<WarningScript>().StopWarning();
				retryButton.gameObject.SetActive(true);
				retryButton.gameObject.GetComponent<UIImageButton>().isEnabled = true;

				foreach (GameObject skill in skillButtons)
				{
						skill.GetComponent<SkillButtonScript>().UsedMarkOff();
				}

				padTouchPossible = false;

				foreach (Pad pad in padsList)
				{
						pad.Init();
				}
				player = SessionUtil.FindPlayer();
				retryCount = 10;
				retryTime = 10.0f;
				smartAdvicePop = false;
				reviveUsed = false;
				retryCountLabel.text = retryCount.ToString();
				fadePanel.SetActive(true);

				if (ingamePanel.stageParam.ThemeNum == 1 && ingamePanel.stageParam.StageNum == 1)
				{
					beforeStageButton.SetActive(false);
				}
				if (ingamePanel.stageParam.hard && ingamePanel.stageParam.StageNum == 1)
				{
					beforeStageButton.SetActive(false);
				}
				if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
				{
					beforeStageButton.SetActive(false);
				}

				failPanel.SetActive(true);
				TimeBonusSetting(false, false);

				// ==================== Panel Header Option =======================
				ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions()
				{
						NepVisible = true,
				};
				ingamePanel.SceneManager.HeaderPanel.Options = ingamePanel.HeaderOptions;
				ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(false);
				ingamePanel.SceneManager.HeaderPanel.BackAction = null;

				SetButtonsEnable(false);
				if (configSFX)
				{
						defeatCountDownSound.Play();
				}
		}

		/// <summary>
		/// Cancelling the charge popup re-enables retry and restarts the countdown sound when time
		/// is left.
		/// </summary>
		public void NepPopupCancel()
		{
				if (retryTime > 0)
				{
						retryButton.isEnabled = true;
						if (configSFX)
						{
								defeatCountDownSound.Play();
						}
				}
				isNepCharging = false;
		}

		/// <summary>
		/// After charging, rebuilds the fail panel, which restarts the countdown from 10.
		/// </summary>
		public void NepPopupOk()
		{
				retryButton.isEnabled = true;
				isNepCharging = false;
				if (configSFX)
				{
						defeatCountDownSound.Stop();
				}
				RetrySetting();
		}

		public void ReHuntNepPopupCancel()
		{
				isReHuntNepCharging = false;
		}

		/// <summary>
		/// Restarts the tower re-hunt countdown from 10 after the charge popup.
		/// </summary>
		public void ReHuntNepPopupOk()
		{
				isReHuntNepCharging = false;
				reHuntingTime = 10.00f;
				reHuntingCount = 10;
		}

		/// <summary>
		/// Checks that the player has at least 10 NEP; if not, pauses the countdown and opens the
		/// charge popup, otherwise continues the same enemy through RetryPlay.
		/// </summary>
		public void Retry()
		{
			player = SessionUtil.FindPlayer();
			if (!player.HasMoney(MoneyType.NEP, 10))
			{
				isNepCharging = true;
				retryButton.isEnabled = false;
				if (configSFX)
				{
						defeatCountDownSound.Pause();
				}
				ingamePanel.SceneManager.PopupChargeMoney(MoneyType.NEP, NepPopupOk, NepPopupCancel);
				return;
			}
			RetryPlay();
		}

		/// <summary>
		/// Continues the same turn: restores the enemy's full combat time, changes phase, clears
		/// combos, deactivates skills and resets cooldowns, and re-arms Revive for a slot with
		/// skill_icon_32. It notifies the server, restarts the music, plays the revive effect and
		/// goes to RETRY_WAIT, which refills HP and restarts the round.
		/// </summary>
		private void RetryPlay()
		{
				ingamePanel.HeaderOptions = new CommonHeader.HeaderOptions();
				ingamePanel.SceneManager.HeaderPanel.Options = ingamePanel.HeaderOptions;
				ingamePanel.SceneManager.HeaderPanel.BackPanel.SetActive(false);
				ingamePanel.SceneManager.HeaderPanel.BackAction = null;

				// Keeps a level-up from the failed attempt visible on a later win.
				if (stageEndResult.levelup)
				{
					forceShowLevelup = true;
				}

				combatResult.AddRetryCount();
				// The timer starts from the enemy's own combat seconds.
				combatTime = stageStartResult.enemies[turn - 1].combatSec;
				combatTimeInt = Mathf.CeilToInt(combatTime);
				combatStat.PhaseChange();
				combatTimeLabel.text = combatTimeInt.ToString();
				InitComboCount();

				failPanel.SetActive(false);
				fadePanel.SetActive(false);
				defenceCutScenePanel.SetActive(false);

				SetButtonsEnable(true);
				for (int i = 0; i < 3; i++)
				{
						if (combatSkills[i].IsActive())
						{
								combatSkills[i].DeActivate();
						}
						skillButtons[i].GetComponent<SkillButtonScript>().ResetCoolTime();
				}

				stageStatus = StageStatus.RETRY_WAIT;

				for (int i = 0; i < 3; i++)
				{
						if (combatSkills[i].GetIconSpriteName() == "skill_icon_32")
						{
								playerBuffIconPanel.SendMessage("SetBuffIcon", (object)combatSkills[i]);
								SetSkillOption("Revive");
						}
				}

				StartCoroutine("CallStageRetryApi", stageResult);

				defeatCountDownSound.Stop();
				if (ingamePanel.stageParam.configBGM)
				{
						if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
						{
								gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Raid/raid_ready_bgm");
								gameObject.GetComponent<AudioSource>().loop = true;
								gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
								gameObject.GetComponent<AudioSource>().Play();
						}
						else
						{
								gameObject.GetComponent<AudioSource>().Stop();
								gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load(
								"Sound/CombatBGM/bgm_theme_" + ingamePanel.stageParam.ThemeNum);
								gameObject.GetComponent<AudioSource>().loop = true;
								gameObject.GetComponent<AudioSource>().Play();
						}
				}
				smartAdvicePop = false;

				fadePanelForSkill.SetActive(true);
				GameObject revive = (GameObject)Instantiate(retryReviveEffect);
				revive.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
				revive.transform.position = padDisplayPanel.transform.position;
				revive.GetComponent<SkillAnimator>().PlayAnimationClip("Revive");
				if (configSFX)
				{
						AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_32"), transform.position);
				}
				playerHealParticle.Play();

				monsterMoveManager.ChangeState("NOMAL");
		}
		
		/// <summary>
		/// Retry path for the smart advice "continue" choice; it calls RetryPlay without the NEP
		/// check.
		/// </summary>
		public void FirstFreeRetry()
		{
				player = SessionUtil.FindPlayer();
				RetryPlay();
		}

		/// <summary>
		/// Builds a multi-line debug text from the stage status, player exp, attack and critical
		/// rate, enemy data and the current combat's phase and pad limits.
		/// </summary>
		public void ShowDebugData()
		{
				string debugTxt = stageStatus + 
						" / Pads - " + combatStat.GetCombat().GetLivePadCount() + "\n" +
						player.nickname + "\nEXP : " + player.levelXp + "/" + (player.levelXp + player.levelupRemainXp) +
						"\nAttackPower : " + playerCombatStat.GetAttackPower() + "\nCritRate : " + playerCombatStat.GetCriticalRate() +
						"\n\n" + combatStat.GetEnemyDebugData() + "\n" +
						combatStat.GetCombat().GetType().Name + " / " + combatStat.GetCurrentPhase() + "\nCombatTime : " + ((int)combatTime) + "\nPhaseTime : " + combatStat.GetPhaseTime() +
						"\nTicInterval : " + combatStat.GetTicInterval() + "\nPhaseInterval : " + combatStat.GetPhaseInterval() +
						"\nmax : " + combatStat.GetCombat().GetMonsterPhaseData().maxConcurrentPad + " / min : " + combatStat.GetCombat().GetMonsterPhaseData().minConcurrentPad +
					"\nmaxShow : " + combatStat.GetCombat().GetMonsterPhaseData().maxShowPad;

				monsterDataLabel.text = debugTxt;
		}

		/// <summary>
		/// Fills the result labels. Times use the N2 format, e.g. 12.345 gives 12.35s; the clear
		/// percent is truncated, so 45 of 60 pads gives (75%). Level and progress show the
		/// pre-battle values from oldPlayer, and records show only when the server sent them.
		/// </summary>
		public void SetResultLabel()
		{
			clearTimeLabel.text = combatResult.GetRealCombatTime().ToString("N2") + "s";
			padClearTimeAverageLabel.text = combatResult.GetPadClearTimeAverage().ToString("N2") + "s";
			maxComboCountLabel.text = combatResult.GetMaxComboCount() + "Combo";
			clearPadCountLabel.text = combatResult.GetClearPadCount().ToString();
			maxPadCountLabel.text = "/" + combatResult.GetAllPadCount();
			padClearPercentLabel.text = "(" + (int)((float)combatResult.GetClearPadCount() / (float)combatResult.GetAllPadCount() * 100) + "%)";
			failCountLabel.text = combatResult.GetFailCount().ToString();

			levelLabel.text = oldPlayer.level.ToString();
			expProgressLabel.text = oldPlayer.levelupProgressRate.ToString() + "%";
			expProgressBar.sliderValue = oldPlayer.levelupProgressRate * 0.01f;

			if (stageEndResult.bestCombatRecord != null)
			{
				bestCombatRecordLabel.text = stageEndResult.bestCombatRecord.bestScore.ToString() + "[11ffff](" + stageEndResult.bestCombatRecord.nickname + ")";
			}
			if (stageEndResult.playerCombatRecord != null)
			{
				bestPlayerCombatRecordLabel.text = stageEndResult.playerCombatRecord.score.ToString();
			}
		}

		/// <summary>
		/// Debug kill: deals the enemy's current HP as fixed damage during a combat phase outside
		/// the tutorial.
		/// </summary>
		public void CheatKillMonster()
		{
				if (IsCombatPhase() && isTutorial == false)
				{
						DamageToEnemy((int)enemyCombatStat.GetCurrentHp(integrity));
				}
		}

		/// <summary>
		/// Debug self-kill: deals the player's current HP as fixed damage under the same
		/// conditions.
		/// </summary>
		public void CheatKillSelf()
		{
				if (IsCombatPhase() && isTutorial == false)
				{
						DamageToPlayer(playerCombatStat.GetCurrentHp(integrity));
				}
		}

		/// <summary>
		/// Toggles the debug text and its label.
		/// </summary>
		public void CheatShowLog()
		{
				if (showLog == false)
				{
						showLog = true;
						monsterDataLabel.gameObject.SetActive(true);
				}
				else
				{
						showLog = false;
						monsterDataLabel.gameObject.SetActive(false);
				}
		}

		public void CheatClick()
		{
				if (cheatPanel.activeSelf == false)
				{
						cheatPanel.SetActive(true);
				}
				else
				{
						cheatPanel.SetActive(false);
				}
		}

		/// <summary>
		/// Each debug toggle flips its flag and shows the lock object when the flag is off.
		/// </summary>
		public void CheatEnemyInvincible()
		{
				if (cheatEnemyInvincible == false)
				{
						cheatEnemyInvincible = true;
						cheatEnemyInvincibleLock.SetActive(false);
				}
				else
				{
						cheatEnemyInvincible = false;
						cheatEnemyInvincibleLock.SetActive(true);
				}
		}

		public void CheatPlayerInvincible()
		{
				if (cheatPlayerInvincible == false)
				{
						cheatPlayerInvincible = true;
						cheatPlayerInvincibleLock.SetActive(false);
				}
				else
				{
						cheatPlayerInvincible = false;
						cheatPlayerInvincibleLock.SetActive(true);
				}
		}

		public void CheatTime()
		{
				if (cheatTime == false)
				{
						cheatTime = true;
						cheatTimeLock.SetActive(false);
				}
				else
				{
						cheatTime = false;
						cheatTimeLock.SetActive(true);
				}
		}

		/// <summary>
		/// Adds 100 to the skill combo count.
		/// </summary>
		public void CheatSkillPoint()
		{
				AddSkillCount(100);
		}

		/// <summary>
		/// Fills a skill record with grade S and fixed descriptions, then initializes
		/// monsterCombatSkills[index] with it, so that slot must already exist.
		/// </summary>
		private void SetEnemySkillStat(CombatSkill skill, int index, int num, string type, string usablePhase, double cool, double instantDamagePercent, double dotDamagePercent, int dotDamageDuration, int dotDamageMultiply, double buffEffectStat, int buffEffectDuration, int requireComboCount, string skillName)
		{
				skill.skillNum = num;
				skill.skillGrade = "S";
				skill.skillType = type;
				skill.skillUsablePhase = usablePhase;
				skill.coolTime = cool;
				skill.instantDamagePercent = instantDamagePercent;
				skill.dotDamagePercent = dotDamagePercent;
				skill.dotDamageDuration = dotDamageDuration;
				skill.dotDamageMultiply = dotDamageMultiply;
				skill.buffEffectStat = buffEffectStat;
				skill.buffEffectDuration = buffEffectDuration;
				skill.requireComboCount = requireComboCount;
				skill.skillName = skillName;
				skill.skillDescriptionByS = "Enemy Skill";
				skill.skillDescriptionByA = "Enemy Skill";
				skill.skillDescriptionByB = "Enemy Skill";
				monsterCombatSkills[index].Init(this, skill, index);
		}

		/// <summary>
		/// Fills an item's skill record the same way but does not initialize it; callers run Init
		/// with index 999 afterwards.
		/// </summary>
		private void SetItemStat(CombatSkill skill, int index, int num, string type, string usablePhase, double cool, double instantDamagePercent, double dotDamagePercent, int dotDamageDuration, int dotDamageMultiply, double buffEffectStat, int buffEffectDuration, int requireComboCount, string skillName)
		{
				skill.skillNum = num;
				skill.skillGrade = "S";
				skill.skillType = type;
				skill.skillUsablePhase = usablePhase;
				skill.coolTime = cool;
				skill.instantDamagePercent = instantDamagePercent;
				skill.dotDamagePercent = dotDamagePercent;
				skill.dotDamageDuration = dotDamageDuration;
				skill.dotDamageMultiply = dotDamageMultiply;
				skill.buffEffectStat = buffEffectStat;
				skill.buffEffectDuration = buffEffectDuration;
				skill.requireComboCount = requireComboCount;
				skill.skillName = skillName;
				skill.skillDescriptionByS = "ITEM";
				skill.skillDescriptionByA = "ITEM";
				skill.skillDescriptionByB = "ITEM";
		}

		private void CheckDailyMission()
		{
				combatResult.CheckMissionComplete();
		}

		/// <summary>
		/// For each NEW label index: non-tower stages use stageEndResult.newFlags and mark unique
		/// enemies on uncleared qualify-type-0 stages, while towers use stageStartResult.newFlags
		/// on the first run only. Each shown label waits 0.5 s. Both flag arrays and enemies need
		/// at least newLabel.Count entries; newLabelShowed is set at the end for ProcessFinish.
		/// </summary>
		private IEnumerator NewLabelActivate()
		{
			for (int i = 0; i < newLabel.Count; i++)
			{
				if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
				{
					if (stageEndResult.newFlags[i])
					{
						newLabel[i].SetActive(true);
						if (configSFX)
						{
							AudioSource.PlayClipAtPoint(newLabelSound, transform.position);
						}
						yield return new WaitForSeconds(0.5f);
					}
					if (stageStartResult.enemies[i].unique && !ingamePanel.stageParam.stage.cleared && (int)ingamePanel.stageParam.stage.stageQualifyType == 0)
					{
						targetMark[i].SetActive(true);
					}
				}
				else
				{
					if (towerRetryCount < 1 && stageStartResult.newFlags[i])
					{
						newLabel[i].SetActive(true);
						if (configSFX)
						{
							AudioSource.PlayClipAtPoint(newLabelSound, transform.position);
						}
						yield return new WaitForSeconds(0.5f);
					}
				}
			}
			newLabelShowed = true;
		}

		/// <summary>
		/// After exp counting: shows any level-up, sets the target-fail flag, records history, may
		/// show advice, opens the result paper, shows the map piece for uncleared WIN_COUNT stages,
		/// then slides in the bottom panel and starts ResultPaperActive.
		/// </summary>
		private IEnumerator ExpShowEnd()
		{
			// Sound
			if (configSFX)
			{
				expCountSound.Stop();
			}

				yield return new WaitForSeconds(0.5f);

				if (stageEndResult.levelup || forceShowLevelup)
				{
						yield return StartCoroutine("ShowLevelUp", false);
				}

				// On an uncleared qualify-type-0 stage the target counts as missed unless at least
				// one enemy was unique.
				if (!ingamePanel.stageParam.stage.cleared && ingamePanel.stageParam.stage.stageQualifyType == 0)
				{
						combatResult.isFailToGetTarget = true;
						foreach (Enemy mon in stageStartResult.enemies)
						{
								if (mon.unique)
								{
										combatResult.isFailToGetTarget = false;
								}
						}
				}


				DailyCombatHistory.Load().AddHistory(combatResult);
				if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
				{
						smartAdvicePop = ingamePanel.SceneManager.SmartAdviceOnCombatResult(combatResult);
				}

				yield return new WaitForSeconds(0.5f);

				resultPaperPanel.SetActive(true);

				if (ingamePanel.stageParam.dungeonType != StageStartParam.DungeonType.TOWER)
				{
						if (!ingamePanel.stageParam.stage.cleared && ingamePanel.stageParam.stage.stageQualifyType == StageQualifyType.WIN_COUNT)
						{
							// Map sprite name from required wins and the next clear count: 3
							// required with 1 cleared gives map3_2. A single-win map gets a fixed
							// 198 by 130 size, others their pixel size.
							mapPiecesSprite.spriteName = "map" + ingamePanel.stageParam.stage.qualifyWinCount + "_" + (ingamePanel.stageParam.stage.clearedCount + 1);
							if (ingamePanel.stageParam.stage.qualifyWinCount == 1)
							{
								mapPiecesSprite.gameObject.transform.localScale = new Vector3(198.0f, 130.0f, 1.0f);
							}
							else
							{
								mapPiecesSprite.MakePixelPerfect();
							}
							mapPieces.SetActive(true);
							if (configSFX)
							{
									AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Common/se_icon"), transform.position);
							}
						}
				}

				// 오른쪽 판
				resultBottom.GetComponent<TweenPosition>().Reset();
				resultBottom.GetComponent<TweenPosition>().Play(true);
				resultBottom.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
				yield return new WaitForSeconds(1.0f);

				StartCoroutine("ResultPaperActive");
		}

		/// <summary>
		/// Stops the count sound, waits 0.2 s and counts up the total score.
		/// </summary>
		private IEnumerator ResultRightEnd()
		{
				CountSoundOff();

				yield return new WaitForSeconds(0.2f);
				if (configSFX)
				{
						expCountSound.Play();
				}
				sumScoreLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, combatResult.GetScoreSum(), 0, 1.0f);
		}

		/// <summary>
		/// Enables the end buttons, and for towers the re-hunt button and its countdown. The
		/// best-score flag shows when the score beats the personal record or none exists; 0.8 s
		/// later the personal label updates, and 0.5 s after that the stage best label shows this
		/// player's nickname when beaten.
		/// </summary>
		private IEnumerator SumScoreShowEnd()
		{
				CountSoundOff();
				combatEndConfirmButton.isEnabled = true;
				combatEndReStageButton.isEnabled = true;
				if (ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.TOWER)
				{
						reHuntingButton.isEnabled = true;
						reHuntingCountLabel.gameObject.SetActive(true);
						reHuntingBackAnimator.gameObject.SetActive(true);
				}
				captureMonsterDragPanel.enabled = true;

				if (stageEndResult.playerCombatRecord != null)
				{
					if (combatResult.GetScoreSum() > stageEndResult.playerCombatRecord.score)
					{
						// Set ScoreMark

						bestScoreFlag.SetActive(true);
						bestScoreHighLigt.SetActive(true);
						if (configSFX)
						{
								AudioSource.PlayClipAtPoint(bestScoreSound, transform.position);
						}
					}
				}
				else
				{
					// Set ScoreMark
					
					bestScoreFlag.SetActive(true);
					bestScoreHighLigt.SetActive(true);
					if (configSFX)
					{
							AudioSource.PlayClipAtPoint(bestScoreSound, transform.position);
					}
				}

				yield return new WaitForSeconds(0.8f); // 0.25 + 0.5

				// Update ScoreLabel
				if (stageEndResult.playerCombatRecord != null)
				{
					if (combatResult.GetScoreSum() > stageEndResult.playerCombatRecord.score)
					{
						// Update ScoreLabel
						bestPlayerCombatRecordLabel.text = combatResult.GetScoreSum().ToString();
					}
					else
					{
						bestPlayerCombatRecordLabel.text = stageEndResult.playerCombatRecord.score.ToString();
					}
				}
				else
				{
					// Update ScoreLabel
					bestPlayerCombatRecordLabel.text = combatResult.GetScoreSum().ToString();
				}

				yield return new WaitForSeconds(0.5f);

				if (stageEndResult.bestCombatRecord != null)
				{
					if (combatResult.GetScoreSum() > stageEndResult.bestCombatRecord.bestScore)
					{
						// Update ScoreLabel
						bestCombatRecordLabel.text = combatResult.GetScoreSum().ToString() + "[11ffff](" + player.nickname + ")";
					}
					else
					{
						bestCombatRecordLabel.text = stageEndResult.bestCombatRecord.bestScore.ToString() + "[11ffff](" + stageEndResult.bestCombatRecord.nickname + ")";
					}
				}
				else
				{
					// Update ScoreLabel
					bestCombatRecordLabel.text = combatResult.GetScoreSum().ToString() + "[11ffff](" + player.nickname + ")";
				}
		}
	
		/// <summary>
		/// Called when the gem animation has passed; releases ShowGainMonster to show the captured
		/// cards.
		/// </summary>
		public void GemAniPassed()
		{
			gemAniPassed = true;
		}

		/// <summary>
		/// Routes the NEP button by state: on the fail panel it opens the shop, pausing the retry
		/// countdown; at a tower finish with the re-hunt button shown it pauses the re-hunt
		/// countdown; otherwise it forwards to the header.
		/// </summary>
		public void OnClickNep()
		{
				if (stageStatus == StageStatus.FAIL)
				{
						isNepCharging = true;
						retryButton.isEnabled = false;
						if (configSFX)
						{
								defeatCountDownSound.Pause();
						}

						ingamePanel.SceneManager.Popup<NepPopup>("NepPopup").ShopPopup(null, NepPopupOk, NepPopupCancel);
				}
				else if (reHuntingButtonObject.activeSelf && stageStatus == StageStatus.FINISH)
				{
						ingamePanel.SceneManager.Popup<NepPopup>("NepPopup").ShopPopup(null, ReHuntNepPopupOk, ReHuntNepPopupCancel);
						isReHuntNepCharging = true;
				}
				else
				{
						ingamePanel.header.gameObject.SendMessage("OnClickNep");
				}
		}

		/// <summary>
		/// On the first tower run, reloads the sound and vibrate config and puts the tower
		/// background on both tile sets; plays the raid ready music whenever BGM is on.
		/// </summary>
		public void SetTowerBg()
		{
				if (towerRetryCount < 1)
				{
					configBGM = (bool?)Constant.Configuration("bgm") ?? false;
					configSFX = (bool?)Constant.Configuration("sfx") ?? false;
					configVibrate = (bool?)Constant.Configuration("vibrate") ?? false;

					string bgSpriteName = "ingamebg0";
					UIAtlas bgSpriteAtlas = AssetBundleManager.getAssetBundleAtlas("background", "IngameBgTheme0");
					foreach (UISprite sprite in bgSprite)
					{
							sprite.atlas = bgSpriteAtlas;
							sprite.spriteName = bgSpriteName;
					}
					foreach (UISprite sprite in bgSpriteOdd)
					{
							sprite.atlas = bgSpriteAtlas;
							sprite.spriteName = bgSpriteName;
					}

					bgColorEffect.SetOriginColor();
				}
				if (configBGM)
				{
						gameObject.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/Raid/raid_ready_bgm");
						gameObject.GetComponent<AudioSource>().loop = true;
						gameObject.GetComponent<AudioSource>().audio.volume = 0.5f;
						gameObject.GetComponent<AudioSource>().Play();
				}
		}

		/// <summary>
		/// Returns the start result's flag for index only when more than two flags exist; otherwise
		/// false.
		/// </summary>
		public bool IsNewCard(int index)
		{
				if (stageStartResult.newFlags != null && stageStartResult.newFlags.Length > 2)
				{
						return stageStartResult.newFlags[index];
				}

				return false;
		}

		/// <summary>
		/// Marks every enemy of the start result as unique.
		/// </summary>
		private void SetAllUniqueEnemy()
		{
				for (int i = 0; i < stageStartResult.enemies.Count; i++)
				{
						stageStartResult.enemies[i].unique = true;
				}
		}

		/// <summary>
		/// Opens the gem info popup for the stage's gem.
		/// </summary>
		private void OnClickGem()
		{
				ingamePanel.SceneManager.Popup<GemInfoPopup>("GemInfoPopup").Show(stageStartResult.gem);
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		public bool CheckChampionshipTargetGem()
		{
			return true;
		}
}
