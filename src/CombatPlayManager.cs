/*
 * Abstract MonoBehaviour base for the combat scenes. Each frame, ProcessStageStatus dispatches on
 * stageStatus, moving through loading, HP bar fill-in, timed phases of pad tics, phase changes,
 * skill effects and the pause countdown. Along the way it handles touches on pads (tap, slice,
 * TouchMaster), the combat clock with bonus seconds, damage in both directions, combo and skill
 * points, skill slots, and pause and resume. Subclasses supply bait, monster defeat, next enemy,
 * stage result, bundle loading and deck change, and must run StartCombat first so the integrity
 * checker, result record, sounds and three skill slots exist. Shared state: the
 * beforeStatus/secondBeforeStatus chain, the padTouchPossible gate, the skillOpt option strings,
 * and wasCallCoroutineStageResult as a one-way latch once a result has begun.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zenrilin.Ingame;
using Zenrilin.Model;
using Zenrilin.Util;

using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using Ionic.Zlib;

/// <summary>
/// A few members branch on the concrete subclass: IngameManager in nextEnemyEnter, ResetSkill and
/// CombatHelpPanelOff, and RaidCombatManager in the HP boost label and the damage label scale.
/// </summary>
public abstract class CombatPlayManager : MonoBehaviour {

#region private const filde

	// 스테이지 클리어시 리저어트 기다리는 시간
	protected const float RESUME_WAIT_TIME = 2.8f;
	
	// 스테이지 실패해서 패배 카운트다운 기다리는 시간
	protected const float FAIL_WAIT_TIME = 3.0f;

	#endregion

#region public filde

	// 패드 반경 픽셀. 몬스터 몸에 패드 중심 들어오는 시기 계산용.
	public float padRadius;

	[NonSerialized] public float bgSpeed = 2.0f;

	public IngamePanel ingamePanel;

	/// <summary>
	/// Starts true, so ProcessInitStage does not fill the player bar until PlayerHpSliding clears
	/// it. The switch is one-way.
	/// </summary>
	protected bool HpBarSlidingWait = true;

	public GameObject firstCombatHelperPanel;
	public GameObject normalHelpPanel;
	public SpecialPadTutorial specialPadHelpPanel;
	public GameObject helpButtons;


	// 배경이미지 번들
	[NonSerialized]
	public AssetBundle bundleBg;
	
	// 스킬이펙트 번들
	[NonSerialized]
	public AssetBundle bundleSkill;
	
	// 몬스터이미지 번들
	[NonSerialized]
	public AssetBundle bundleMonster;

	[NonSerialized] public GameObject monsterAPIncrease;

	[NonSerialized] public GameObject nextMonsterPrefab;
	[NonSerialized] public GameObject babyMonsterPrefab;


	// 좌우 측 바람 이펙트.
	protected GameObject windLeft;
	protected GameObject windRight;

	// 배경 이미지가 이동한 양.
	[NonSerialized] public float bgMoveAmount = 0;

	[NonSerialized] public bool isTutorial = false;

	[NonSerialized] public bool timeStop = false;

	[NonSerialized] public bool smartAdvicePop = false;

	[NonSerialized] public bool smartAdvicePopEnd = false;

	[NonSerialized] public GameObject tutorialObject;
	[NonSerialized] public GameObject tutorialSkillEffectPrefab;

	public BgColorEffect bgColorEffect;

#endregion

#region protected filde

	// 플레이어 스킬, 몬스터 스킬, 아이템 목록.
	public List<ISkill> combatSkills = new List<ISkill>();
	public List<ISkill> monsterCombatSkills = new List<ISkill>();
	public List<ISkill> itemList = new List<ISkill>();

    // 로딩끝남 표시
	protected bool loadEnd = false;
    /// <summary>
    /// Latch set when a stage result coroutine starts (time over, player death, monster defeat).
    /// While set, Pause and damage to either side are ignored; BeginCombat clears it again.
    /// </summary>
    protected bool wasCallCoroutineStageResult = false;
    protected bool winning = false;
	/// <summary>
	/// MonsterDead acts only while this is true, so the defeat runs once per fight; BeginCombat
	/// sets it true at the start of each fight.
	/// </summary>
	protected bool monsterLive;
	
	// 스테이지 상태 관리. 이 상태에 따라 행동이 달라짐.
	public StageStatus stageStatus;
	/// <summary>
	/// Pause and SkillClicked store here the status to return to. secondBeforeStatus keeps the
	/// status from before a skill effect when a pause comes during SHOW_SKILL_EFFECT, so both can
	/// be unwound in order.
	/// </summary>
	public StageStatus beforeStatus;
	public StageStatus secondBeforeStatus;

	// 스테이지 시작시간.
	protected float startTime = 1f;

	protected float resumeWaitTime = 2.8f;
	/// <summary>
	/// Current number of the resume countdown, 3 down to 0. Each case in ProcessResumeCountDown
	/// fires once because it decrements this.
	/// </summary>
	protected int resumeWaitCount = 3;
	protected float failWaitTime = 3f;
	
	// 패드 잡을때 누르는 순간이나 손 뗄때 처리 함.
	public class IngameTouch
	{
		/// <summary>
		/// Set when a touch begins; TouchProcess measures press and swipe distances from here.
		/// </summary>
		public Vector2 startPos;
		public Vector2 currentPos;
		/// <summary>
		/// True when the press already cleared pads, so the release of the same touch is not
		/// handled again as a tap or slice.
		/// </summary>
		public bool pressProcessed;

		/// <summary>
		/// Length of this vector separates a tap from a swipe on release: under 2*padRadius in
		/// play, 100 pixels in the tutorial.
		/// </summary>
		public Vector2 delta
		{
			get
			{
				return currentPos - startPos;
			}
		}
	}

	[NonSerialized] public bool configBGM = false;
	[NonSerialized] public bool configSFX = false;
	[NonSerialized] public bool configVibrate = false;

#endregion

#region public filde - UI

	public GameObject timeWarningSprite;
	public UILabel combatTimeLabel;

	public UISlider timeBonusSlider;
	public GameObject timeBonusTitle;
	public GameObject timeBonusHighlight;

	/// <summary>
	/// Set while bonus seconds are being spent; TimeBonusSetting(false, …) uses it to wipe the
	/// bonus only when one was actually used.
	/// </summary>
	protected bool timeBonusUsed = false;
	/// <summary>
	/// Combo hits counted toward time bonus tiers (10, 30, 50, 70, 100) since the last reset.
	/// </summary>
	protected int timeBonusCount = 0;
	protected float bonusTime = 0f;
	/// <summary>
	/// Whole bonus seconds, 0 to 5; it both marks the current tier and drives timeBonusSlider as
	/// bonusTimeInt / 5.
	/// </summary>
	protected int bonusTimeInt = 0;

	/// <summary>
	/// Normal and bonus label colours that TimeBonusSetting switches between, as fractions of 255.
	/// </summary>
	protected readonly Color originCombatTimeColor = new Color(254f / 255f, 215f / 255f, 0f);
	protected readonly Color originCombatTimeOutlineColor = new Color(0f, 0f, 0f);

	protected readonly Color originBonusTimeColor = new Color(98f / 255f, 209f / 255f, 1f);
	protected readonly Color originBonusTimeOutlineColor = new Color(73f / 255f, 82f / 255f, 1f);


#endregion

#region protected filde - UI

	// 전투 경과 시간
	protected float combatTime;
	
	// phaseTime 지난 시간
	protected float phaseTime = 0;
	
	// 스텝당 시간
	protected double ticInterval;
	
	// 유저에게 보여지는 전투 시간
	protected int combatTimeInt;
	
	// 단계별 제한 시간
	protected double phaseInterval;
	
	/// <summary>
	/// ProcessPassiveActiveTimer fires the periodic passives once this passes 1 s, then zeroes it.
	/// </summary>
	protected float passiveActiveTimer;

	/// <summary>
	/// Slot chosen by SkillClicked; ProcessShowSkillEffect reads it to play and activate that
	/// skill.
	/// </summary>
	protected int activateSkillIndex;

	// 스킬 선행 이펙트 대기 시간
	[NonSerialized] public float preEffectTime = 1f;

    // 전투 상태 데이터.
	[NonSerialized] public CombatStat combatStat;

    // 전투결과 데이터. 맞추거나 놓친 패드 기록.
    [NonSerialized] public CombatResult combatResult;

    // 이전 단계 체크용 변수.
    public Phase beforePhase;
	
	// 화면 패드.
	public List<Pad> padsList;

	// 이펙트 처리 관리
	public PadEffectManager padEffectManager;
	
	// 패드 터치 가능한지.
	public bool padTouchPossible = false;

	// 아메바 패드 등장 수와 확률
	[NonSerialized] public int amoebaPopCount = 0;
	/// <summary>
	/// ProcessPhase raises this with the elapsed share of the phase until amoebaPopCount reaches
	/// the combat's maximum; movingPadAppearRate follows the same rule.
	/// </summary>
	[NonSerialized] public float amoebaAppearRate = 0f;

	// 움직이는 패드 등장 수와 확률
	[NonSerialized] public int movingPadPopCount = 0;
	[NonSerialized] public float movingPadAppearRate = 0f;

#endregion

#region public filde - UI

	// 미사일 오브젝트 매니저
	public GameObject MissileManager;

	// 게임 일반 카메라
	public Camera camera3D;

	// 타격연출 카메라.
	public Camera camera2D;

	public WarningScript warningSprite;

	// 센터 오브젝트 - 패드, 몬스터 위치 결정시 사용.
	public GameObject center;

	// 상단패널. 전투 게이지, 몬스터 체력, 시간초 패널.
	public GameObject topPanel;

	// 하단패널.
	public GameObject bottomPanel;

	// 패드 관련 판넬.
	public GameObject padDisplayPanel;

	public GameObject loadingPanel;
	public UISlicedSprite loadingFadeSprite;

	public GameObject fadePanel;
	public GameObject fadePanel3D;
	public GameObject fadePanelForSkill;

	// 카드 선택 버튼. 버튼 처리는 IngamePanel.cs 에 있음.
	public Ingame_DeckSelectButton deckSelectButton;
	
	public GameObject changeDeckPanel;

    // 현재 덱 타입.
	public DeckType currentDeckType;

	
	// 변경전 덱
	public List<Monster> playerDecks;

	// 플레이어 정보 표시 - 체력바
	public CustomUISlider playerHpBar;

	// 체력 회복 하이라이트
	public WarningScript playerHpBarHighLight;

	public UILabel playerHpLabel;
	public GameObject playerHpEffect;

	// 플레이어.
	protected Player player;
	protected Player oldPlayer;
	public PlayerCombatStat playerCombatStat;
	public GameObject playerBuffIconPanel;
	public GameObject playerDebuffIconPanel;
	
	// 플레이어 몬스터 카드.
	public List<MonsterCard> playerMonster;
	
	// 몬스터 카드 애니메이션.
	public List<TweenPosition> playerCardTween;
	
	// 몬스터 회복 파티클
	public ParticleSystem playerHealParticle;

	// 몬스터 
	public CustomUISlider enemyHpBar;
	public WarningScript enemyHpBarHighLight;
	public UILabel enemyHpLabel;
	
	// 적 전투 상태
	public EnemyCombatStat enemyCombatStat;
	public GameObject enemyBuffIconPanel;
	public GameObject enemyDebuffIconPanel;
	
	// 몬스터 폭주
	public MonsterRage monsterRage;
	
	// 몬스터 스킬 Text
	public GameObject monsterSkillNameSprite;

	// 몬스터 스킬 effect
	public GameObject monsterSkillEffect;

	// 몬스터 2D Sprite
	public GameObject monster2D;
    // 몬스터 2D Sprite 이동 관리.
	public MonsterMoveManager monsterMoveManager;
    // 몬스터 런처.
    public MonsterLauncher monsterLauncher;

    // 다음 몬스터 소환시 체크용 변수
    protected bool nextEnemyPoped = false;

	// 몬스터 몇마리 등장했는지 체크.
	public int monsterPopupCount = 0;

	[NonSerialized] public bool isDeadMonster;

	// 몬스터 퇴장
	[NonSerialized] public bool isMonsterPop = false;

	[NonSerialized] protected bool isNextEnemyInit = false;

    // 일시정지 처리.
	public GameObject pausePanel;
	public GameObject pauseButton;
	public GameObject[] pauseSkillIcon;
	protected bool isPause = false;

    // 스테이지 시작할때의 전투시작 메세지
	public GameObject startMessage;

	public GameObject roundSprite;
	
	public UILabel roundTitleLabel;
	
	public UILabel roundLabel;
	
	public UILabel roundNumImageLabel;

	public UISprite rageSprite;

	public UISprite bossSprite;
	
	// 일시정지 풀렸을때 3 2 1 이라고 보여짐.
	public GameObject resumeWaitCountDown;
	
	// 플레이 레벨 보여짐.
	public int playLevel;

	// 현재 콤보 갯수. 
	protected int comboCount;
	
	// 현재 콤보를 보여주는 UILabel
	public UILabel comboLabel;

	protected Color originComboLabelColor;
	
	// 좌측 콤보 보너스 표시
	public UISlider comboBonusSlider;
	public ComboBonusHighlight comboBonusHighlight;
	public ComboBonusLabelScript comboBonusLabel;
	
	public GameObject comboCenterHighlight;
	public UILabel comboHighlightLabel;
	
	// 게임에 존재하는 스킬 옵션.
	public List<string> skillOpt;

	// 몬스터 스킬
	public List<string> monsterSkillOpt;

	// 카드 선택 스킬 포인트 표시
	public UILabel skillPointLabel;

	// 카드 선택 스킬 포인트 표시
	public GameObject skillPointHighlight;

    protected List<bool> enemyRageCheck;
	
	/// <summary>
	/// Cleared by SkillClicked. The first SHOW_SKILL_EFFECT frame plays the pre-effect and sets it,
	/// and later frames count down and activate.
	/// </summary>
	protected bool isSkillEffectAnimationPlayed = false;
	
	// 스킬 포인트.
	protected int skillPoint;
	
	// 버튼에 적용된 스킬
	public List<GameObject> skillButtons;

	// 액티브 스킬 이펙트 오브젝트
	public GameObject skillNameEffect;
	public UILabel skillNameEffectLabel;

	/// <summary>
	/// PlayerDead lets a Revive skill bring the player back at most once while this is false.
	/// </summary>
	public bool reviveUsed;

	/// <summary>
	/// Item option names, at most four by SetItemOption. MissTouched looks for "Shield".
	/// </summary>
	public List<string> itemOpt;

	// BGM
	public List<AudioClip> bgm;

	public AudioSource defeatCountDownSound;

	public AudioSource monsterAppearSound;
	public AudioSource uniqueMonsterAppearSound;

	public AudioClip audioClipMonsterHit;
	public AudioClip audioClipSkillButton;
	public List<AudioClip> ComboSound;
	public List<AudioClip> HitSound;
	public AudioSource rageWarnSound;
	public AudioClip rageWarnSoundOneShot;
	public AudioClip resumeCountSound;
	
	public AudioSource[] skillSound;
	public AudioClip defenceCutSound;
	
	public AudioSource expCountSound;

	public AudioSource countSoundForPaper;
	
	public AudioSource essenceBowlSound;
	public AudioSource timeWarnSound;
	public AudioClip timeBonusSound;
	
	/// <summary>
	/// Filled by LoadSound with clips se_combo_1 to se_combo_10; PhaseChangeSoundEffect plays entry
	/// n-1 for its effect number n.
	/// </summary>
	protected List<AudioClip> tenUnitsComboSound;

	protected AudioClip startFightSound;
	protected AudioClip timeBonusActiveSound;

	public ParticleSystem monsterTailParticle;
	
	// 쓰러짐..
	public GameObject failGem;
	// 채워진 구슬
	public GameObject pauseGem;

	// 무결성 체크 코드
	public CombatIntegrity integrity;
	

	/// <summary>
	/// Set to padRadius * 1.9 in InitPadRadius.
	/// </summary>
	public float collisionLength;

	public PhaseChangeSoundEffect phaseChangeSoundEffect;

#endregion

	/// <summary>
	/// The getter returns nextEnemyPoped, which only the IngameManager branch writes. In any other
	/// subclass, every assignment, true or false, counts another appearance, grows the monster by
	/// that count, plays the transform animation and, with SFX on, the hit sound.
	/// </summary>
	public bool nextEnemyEnter
	{
		get{
			return nextEnemyPoped;
		}
		set{
			if (this is IngameManager) {
				this.nextEnemyPoped = value;
			} else {
				monsterPopupCount++;
				monsterMoveManager.IncreaseScale(monsterPopupCount);
				monster2D.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("essenseTransformStart", 0);
				// Assigned rather than added, so only this handler runs when the clip completes;
				// the comparison skips re-assigning it on every entry.
				if (monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted != EssenceDungeonMonsterHitEnd) {
					monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = EssenceDungeonMonsterHitEnd;
				}
				if (configSFX) {
					AudioSource.PlayClipAtPoint(audioClipMonsterHit, this.transform.position);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs when the transform clip ends. It unhooks itself first so later clips do not come back
	/// here, then returns the monster to its essenseMove loop.
	/// </summary>
	void EssenceDungeonMonsterHitEnd(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
		monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
		monster2D.GetComponent<tk2dSpriteAnimator>().Stop();
		monster2D.GetComponent<tk2dSpriteAnimator>().Play("essenseMove");
	}

	
#region public method - interface CCombatEventListener

	/// <summary>
	/// Hooks each subclass fills: ProcessThrowBait, ProcessDefeatMonster, ProcessNextEnemy and
	/// ProcessNextEnemyWait are dispatched by ProcessStageStatus, LoadBundle is called by
	/// StartCombat, and ProcessStageResult is started when the fight ends.
	/// </summary>
	protected abstract void ProcessThrowBait();
	protected abstract void ProcessDefeatMonster();
	protected abstract void ProcessNextEnemy();
	protected abstract void ProcessNextEnemyWait();
	protected abstract IEnumerator ProcessStageResult();
	protected abstract void LoadBundle();

	public abstract void ChangeDeck(DeckType type);

	/// <summary>
	/// Runs the process of the current stage status; the combat managers' Update starts with it.
	/// </summary>
	protected void ProcessStageStatus()
	{
		// Statuses without a case, such as NONE and PAUSE, do nothing. Setting NONE hands control
		// to a running coroutine such as BeginCombat or the result, and PAUSE waits for Resume to
		// set RESUME_WAIT_COUNTDOWN.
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
	}

	/// <summary>
	/// Once loaded, the loading screen fades out and the HUD shows.
	/// </summary>
	protected virtual void ProcessLoading()
	{
		// loadEnd is set at the end of StartCombat, so nothing fades before the start request and
		// setCombatants are done.
		if (loadEnd)
		{
			// The check comes before the subtraction, so the switch happens on the frame after
			// alpha drops to 0.1. At 2 units per second, a full fade from 1.0 takes about 0.45 s.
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

	/// <summary>
	/// The player's HP bar fills, then the enemy comes.
	/// </summary>
	protected virtual void ProcessInitStage()
	{
		if (HpBarSlidingWait == false)
		{
			// The bar rises one full length per second. Mathf.Min returns exactly 1.0 at the cap,
			// which is why the equality test below works.
			playerHpBar.sliderValue = Mathf.Min(playerHpBar.sliderValue + Time.deltaTime, 1.0f);
			if (playerHpBar.sliderValue == 1.0f)
			{
				ShowPlayerHpLabel();
				stageStatus = StageStatus.THROW_BAIT;
			}
		}
	}

	/// <summary>
	/// Once the enemy is in, its HP bar fills and the fight begins.
	/// </summary>
	protected virtual void ProcessInitEnemy()
	{
		// isMonsterPop is set from outside this class when the monster has arrived.
		if (isMonsterPop)
		{
			enemyHpBar.sliderValue = Mathf.Min(enemyHpBar.sliderValue + Time.deltaTime, 1.0f);
			if (enemyHpBar.sliderValue == 1.0f)
			{
				ShowEnemyHpLabel();
				// NONE parks the state machine while BeginCombat runs; BeginCombat sets PHASE
				// itself when the start message ends.
				stageStatus = StageStatus.NONE;
				StartCoroutine(BeginCombat(0.0f));
				combatResult.SetMaxCombatTime(combatStat.GetCombatTime());
			}
		}
	}

	/// <summary>
	/// Runs the phase clock. Every ticInterval seconds the combat pattern Tics, phaseTime runs down
	/// (faster under FastPad), and special pad appearance rates rise with elapsed time. Once
	/// phaseTime reaches 0 the status moves to PHASE_END_WAIT. Nothing advances while timeStop is
	/// set.
	/// </summary>
	protected virtual void ProcessPhase()
	{
		if (phaseTime > 0)
		{
			float anotherTimeDown = 0f;

			if (ticInterval > 0)
			{
				ticInterval -= Time.deltaTime;
			}
			else
			{
				if (!timeStop)
				{
					combatStat.GetCombat().Tic();

					ticInterval = combatStat.GetCombat().GetTicInterval(); // time reset
					// This frame's delta is taken off the fresh interval so the frame in which the
					// Tic happened counts toward it.
					ticInterval -= Time.deltaTime;

					// The FastPad bonus applies only when the combat object's runtime class is
					// named like CombatPattern.
					if (combatStat.GetCombat().GetType().Name.ToString() == typeof(CombatPattern).Name.ToString())
					{
						for (int i = 0; i < skillOpt.Count; i++)
						{
							if (skillOpt[i] == "FastPad")
							{
								for (int j = 0; j < combatSkills.Count; j++)
								{
									if (combatSkills[j].GetIconSpriteName() == "skill_icon_29" && combatSkills[j].IsActive())
									{
										// Each Tic takes an extra (buffEffectStat*5+5)% of a
										// second off phaseTime for each active skill_icon_29 slot.
										// For example, buffEffectStat 1 gives 0.1 s per Tic. The
										// extra is only non-zero on Tic frames.
										anotherTimeDown += (((float)combatSkills[j].combatSkill.buffEffectStat * 5 + 5) * 0.01f);
									}
								}
								break;
							}
						}
					}
				}
			}

			if (!timeStop)
			{
				phaseTime -= Time.deltaTime + anotherTimeDown;
			}

			if (amoebaPopCount < combatStat.GetCombat().GetMaxSpecialPad3PopCount())
			{
				// Rate = elapsed fraction of the phase + 0.2, capped at 1. With a 10 s phase and 6
				// s left: 1 - 0.6 + 0.2 = 0.6. Once the pop count reaches its maximum the rate
				// stops updating and keeps its last value.
				amoebaAppearRate = (1 - phaseTime / combatStat.GetPhaseTime() + 0.2f) < 1 ? (1 - phaseTime / combatStat.GetPhaseTime() + 0.2f) : 1;
			}

			if (movingPadPopCount < combatStat.GetCombat().GetMaxSpecialPad5PopCount())
			{
				movingPadAppearRate = (1 - phaseTime / combatStat.GetPhaseTime() + 0.2f) < 1 ? (1 - phaseTime / combatStat.GetPhaseTime() + 0.2f) : 1;
			}
		}
		else
		{
			stageStatus = StageStatus.PHASE_END_WAIT;
		}
	}

	/// <summary>
	/// When no pad is left the phase changes; a new phase waits 1 s with its sound, and a defence
	/// phase ends Berserker.
	/// </summary>
	protected virtual void ProcessPhaseEndWait()
	{
		// Waits until the combat pattern reports no active pad, so the phase ends only after the
		// last pad is resolved.
		if (combatStat.GetCombat().IsExistActivatePad() == false)
		{
			// With 0, ProcessPhaseChange still spends one frame before moving on, because it tests
			// phaseInterval >= 0.
			phaseInterval = 0;

			combatStat.PhaseChange();
			if (combatStat.GetBeforePhase() != combatStat.GetCurrentPhase())
			{
				phaseInterval = 1.0f;
				// CheckSoundEffect judges the counters of the phase that just ended, so it must
				// run before Init resets them for the new phase.
				phaseChangeSoundEffect.CheckSoundEffect();
				phaseChangeSoundEffect.Init(configSFX, combatStat.GetCurrentPhase());

				if (combatStat.GetCurrentPhase() == Phase.DEFENCE)
				{
					// Only the three slots created in StartCombat are checked; an active Berserker
					// is cut off when a defence phase starts.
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

	/// <summary>
	/// After the phase interval the new phase runs.
	/// </summary>
	protected virtual void ProcessPhaseChange()
	{
		// Pads stay untouchable for the whole interval: about 1 s after a real phase switch, one
		// frame otherwise.
		if (phaseInterval >= 0)
		{
			phaseInterval -= Time.deltaTime;
			padTouchPossible = false;
		}
		else
		{
			// ticInterval 0 makes the first Tic of the new phase happen on its first PHASE frame.
			PlayPhaseMove();
			phaseTime = combatStat.GetPhaseTime();
			ticInterval = 0;
			stageStatus = StageStatus.PHASE;
		}
	}

	/// <summary>
	/// The 3D fade and the monster's move for the current phase.
	/// </summary>
	protected virtual void PlayPhaseMove()
	{
		// The 3D fade stays up and the monster plays attackMove for the whole defence phase; every
		// other phase clears the fade and plays move.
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
	}

	// Statuses only IngameManager acts on: its result, retry, tutorial and defeat countdown.
	protected virtual void ProcessFinish()
	{
	}

	protected virtual void ProcessRetryWait()
	{
	}

	protected virtual void ProcessTutorial()
	{
	}

	protected virtual void ProcessFail()
	{
	}

	protected virtual void ProcessFailWait()
	{
	}

	/// <summary>
	/// Start of the essence dungeon's and the raid's scenes: once the scene manager is loaded the
	/// start request goes out; without a result the player goes back where they came from, else
	/// setCombatants sets the deck and the opponent and the pads wait for the start message.
	/// </summary>
	protected IEnumerator StartCombat(IEnumerator callStartApi, Func<bool> started, Action setCombatants)
	{
		// These two clips are loaded here and replace whatever the inspector held.
		resumeCountSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_22");
		timeBonusSound = (AudioClip)Resources.Load("Sound/Common/se_icon");
		LoadBundle();
		// LoadSound creates phaseChangeSoundEffect, which BeginCombat and ProcessPhaseEndWait use,
		// so it must come before any fight begins.
		LoadSound();

		padEffectManager.Init(this);
		// The integrity checker must exist before CombatResult.Init and before any combo, skill
		// point or HP access.
		integrity = new CombatIntegrity();
		integrity.Init();

		// skillOpt starts empty for each stage; SetSkillOption caps it at four entries.
		skillOpt = new List<string>(3);
		startMessage.SetActive(false);
		originComboLabelColor = comboLabel.color;
		padDisplayPanel.SetActive(true);

		// Waits frame by frame until the ingame panel reports both its scene manager and its panel
		// ready.
		while (!ingamePanel.sceneManagerLoaded || !ingamePanel.panelInit)
		{
			yield return null;
		}

		// Runs the caller's start request to completion; started() then reports whether it
		// succeeded.
		yield return StartCoroutine(callStartApi);

		// On failure the scene returns to its previous panel. loadEnd stays false, so
		// ProcessLoading never leaves the loading screen.
		if (!started())
		{
			ingamePanel.SceneManager.ResetPanelHistory();
			ingamePanel.SceneManager.GoBack();
			yield break;
		}

		// Three null placeholders let SetDeckMonsters and AddSkillByNum assign slots 0 to 2 by
		// index. setCombatants must fill them before anything calls into combatSkills.
		combatSkills.Add(null);
		combatSkills.Add(null);
		combatSkills.Add(null);

		combatResult = new CombatResult();
		combatResult.Init(integrity);
		player = SessionUtil.FindPlayer();
		oldPlayer = player;

		// The inventory is loaded first if missing, so setCombatants can rely on it.
		if (ingamePanel.SceneManager.Inventory == null)
		{
			yield return StartCoroutine(ingamePanel.SceneManager.LoadInventory());
		}
		setCombatants();

		defenceCutSound = (AudioClip)Resources.Load("Sound/CombatSE/se_defence_cut");

		// Skill buttons stay off until BeginCombat enables them. Both HP bars start empty for
		// ProcessInitStage and ProcessInitEnemy to fill.
		SetButtonsEnable(false);
		playerHpBar.sliderValue = 0;
		enemyHpBar.sliderValue = 0;
		comboBonusSlider.sliderValue = 0;

		loadEnd = true;

		// Needs at least two pads in padsList, since the radius is taken from the gap between pads
		// 0 and 1.
		InitPadRadius();
	}

	/// <summary>
	/// Shows the deck's monsters on the player's cards and gives each slot its monster's skill, a
	/// NoneSkill where the slot or the monster's skill is empty.
	/// </summary>
	protected void SetDeckMonsters(DeckType deckType)
	{
		for (int i = 0; i < playerMonster.Count; i++)
		{
			// Deck slot numbers are 1-based, so card i shows the monster in slot i+1. With two
			// monsters in the same slot, Find takes the first.
			Monster monster = playerDecks.Find(m => m.GetSlotNumber(deckType) == i + 1);
			playerMonster[i].gameObject.SetActive(monster != null);
			if (monster != null)
			{
				playerMonster[i].Monster = monster;
			}

			// Slots with no monster, or whose monster has no combat skill, get a NoneSkill, so
			// every slot holds a skill object and later calls on combatSkills[i] are valid.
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

	/// <summary>
	/// After delayTime the clock is set and the start message shows for startTime (with the fight
	/// sound at the first enemy); then the phase runs. Waits while paused.
	/// </summary>
	protected IEnumerator BeginCombat(float delayTime)
	{
		// Resets the phase sound counters for the fight that is about to start.
		phaseChangeSoundEffect.Init(configSFX, combatStat.GetCurrentPhase());

		padTouchPossible = false;
		startTime = 1.0f;
		// The delay is 0 from ProcessInitEnemy and 1 s after a Revive. Each wait is followed by a
		// loop that holds while the game is paused.
		yield return new WaitForSeconds(delayTime);
		while (isPause)
		{
			yield return null;
		}

		SetButtonsEnable(false);
		// The combat clock restarts at the full combat time. TimeBonusSetting(false, false) wipes
		// a bonus left over from a used time bonus.
		combatTime = combatStat.GetCombatTime();
		combatTimeInt = Mathf.CeilToInt(combatTime);
		combatTimeLabel.text = combatTimeInt.ToString();
		TimeBonusSetting(false, false);
		timeWarningSprite.GetComponent<WarningScript>().StopWarning();

		startMessage.SetActive(true);
		PlayPhaseMove();
		// The fight shout plays only when playLevel is 0.
		if (playLevel == 0 && configSFX)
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

		// Entering PHASE with ticInterval 0 gives an immediate first Tic. Clearing the latch
		// reopens damage and pause, and monsterLive re-arms MonsterDead, which matters after a
		// Revive.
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
	/// One frame of the fight's clock: the real combat time grows, combat time and then bonus time
	/// run down (faster under TimeBoost or TimeBreak, not while timeStop), the label and warnings
	/// follow, and at 0 the fight ends in TIME OVER. Returns false when a Revive was spent instead.
	/// </summary>
	protected bool CountDownCombatTime()
	{
		// Scales both the clock and the recorded real time. The first matching option decides.
		// TimeBoost uses any skill_icon_20 slot, active or not. TimeBreak uses an active
		// skill_icon_21 slot or any skill_icon_45 slot. The factor is 2 - buffEffectStat; a stat
		// of 0.5 makes time run 1.5 times as fast.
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
		combatResult.AddRealCombatTime(Time.deltaTime * timeFactor);
		padTouchPossible = true;

		if (!timeStop)
		{
			if (combatTime > 0)
			{
				// Regular combat time is spent first; bonusTime only drains once combatTime is 0
				// or below.
				combatTime -= Time.deltaTime * timeFactor;
			}
			else
			{
				bonusTime -= Time.deltaTime * timeFactor;
			}
		}

		// The label changes only when the rounded-up second changes. For example, going from 7.3
		// to 6.99 moves combatTimeInt from 8 to 7, which also starts the low-time warning because
		// 7 < 8.
		if (Mathf.CeilToInt(combatTime) != combatTimeInt)
		{
			combatTimeInt = Mathf.CeilToInt(combatTime);
			combatTimeLabel.text = combatTimeInt.ToString();
			// When regular time runs out with bonus seconds banked, the label switches to the
			// bonus count and bonus mode turns on with its voice clip.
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

		// Each whole bonus second used updates the slider (3 left gives 0.6) and pops the label.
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

		// The fight ends when both clocks are at 0. With a Revive option present, the option and
		// its icon are released and the method returns false without the TIME OVER banner, latch
		// or result.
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
					return false;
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

			// The latch goes up before the result starts so late damage and Pause are ignored.
			// Here the coroutine is started by name, while PlayerDead and EnemyDefeated start it
			// from an IEnumerator.
			wasCallCoroutineStageResult = true;
			StartCoroutine("ProcessStageResult");
			return true;
		}
		return true;
	}

	/// <summary>
	/// In the fight buff icons, passive skills and cool times run down; out of it the skill buttons
	/// are off.
	/// </summary>
	protected void ProcessSkillTimers()
	{
		// Buff icons, passives and cool times run only in PHASE, PHASE_END_WAIT and PHASE_CHANGE.
		// Pause, skill effects and countdowns freeze them, and outside those statuses the skill
		// buttons are disabled each frame.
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
	}

	public virtual void Pause()
	{
		// Once a result has started, a pause request does nothing.
		if (wasCallCoroutineStageResult == false)
		{
			isPause = true;
			pauseButton.SetActive(false);
			SetButtonsEnable(false);
			padTouchPossible = false;

			resumeWaitCountDown.SetActive(false);

			// A pause during the resume countdown keeps the stored beforeStatus, so the status
			// saved by the first pause is not replaced with RESUME_WAIT_COUNTDOWN.
			if (stageStatus != StageStatus.RESUME_WAIT_COUNTDOWN)
			{
				// During a skill effect, SkillClicked has already frozen the pads. Only the status
				// chain is shifted, so ProcessShowSkillEffect can later return to the status from
				// before the skill.
				if (stageStatus == StageStatus.SHOW_SKILL_EFFECT)
				{
					secondBeforeStatus = beforeStatus;
				}
				else
				{
					// Otherwise the pads are frozen here; ProcessResumeCountDown restores them
					// with ChangePadStatusToBefore.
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

			// Every monster missile is paused, but break animators and player missiles only when
			// active; Resume mirrors the same filters.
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

			// Only looping skill sounds are stopped, and only with SFX on; Resume restarts them
			// under the same conditions.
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
		}
	}

	public virtual void Resume()
	{
		// Resume only starts the 3-2-1 countdown. Play, touches and animations come back when
		// ProcessResumeCountDown reaches 0.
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
	/// Counts 3, 2, 1, GO over RESUME_WAIT_TIME, then play goes on.
	/// </summary>
	protected virtual void ProcessResumeCountDown()
	{
		// Trace from 2.8 s: "3" shows at once, "2" below 2.1, "1" below 1.4, "GO!" below 0.7, and
		// at 0 or below the game continues.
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

			// On a return into a skill effect, pads are left frozen because ProcessShowSkillEffect
			// restores them itself when the skill fires.
			if (beforeStatus != StageStatus.SHOW_SKILL_EFFECT)
			{
				combatStat.GetCombat().ChangePadStatusToBefore();
			}
			// Goes back to the status saved by Pause; after a pause during a skill effect this is
			// SHOW_SKILL_EFFECT.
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
		}
	}

	/// <summary>
	/// Leaves for the scene before the fight, from the pause panel or the result panel; given up
	/// unless the result is shown.
	/// </summary>
	public virtual void PauseExit()
	{
		// Leaving counts as giving up unless the status is FINISH; the result record goes back
		// with the scene change.
		combatResult.giveUp = stageStatus != StageStatus.FINISH;
		ingamePanel.SceneManager.ResetPanelHistory();
		ingamePanel.SceneManager.GoBack(combatResult);
	}

	public virtual void SetItemOption(string opt)
	{
		// Capped at four entries; a duplicate name is added again as long as room remains.
		if (itemOpt.Count < 4)
		{
			itemOpt.Add(opt);
		}
	}

	public virtual void ReleaseItemOption(string opt)
	{
		itemOpt.Remove(opt);
	}

	private void OnDestroy()
	{
		// Unload(true) also destroys the objects loaded from each bundle, so nothing from them
		// outlives this manager.
		if (bundleBg != null)
		{
			bundleBg.Unload(true);
		}
		if (bundleSkill != null)
		{
			bundleSkill.Unload(true);
		}
		if (bundleMonster != null)
		{
			bundleMonster.Unload(true);
		}
	}
	
	#endregion
	
	#region public method - interface CCombatSkillListener
	
	protected void ProcessShowSkillEffect()
	{
		// Nothing advances while paused; the effect continues from the same point after resume.
		if(!isPause)
		{
			// SKILL 발동 했을 경우에 맞춰서 처리 함.
			
			if(!isSkillEffectAnimationPlayed)
			{
				// First frame of the effect. A skill with a pre-effect plays it, blocks touches
				// and pauses all missiles. A skill without one just marks the frame and activates
				// on the next frame.
				if(combatSkills[activateSkillIndex].HavePreEffect())
				{
					// 스킬 선행 이펙트 재생.
					combatSkills[activateSkillIndex].PlayPreEffect();
					padTouchPossible = false;
					// 미사일 정지
					foreach (GameObject missile in monsterMoveManager.monsterMissileList)
					{
						missile.GetComponent<MonsterMissile>().Pause();
						missile.GetComponent<ParticleSystem>().Pause();
					}
					foreach (GameObject missileAni in monsterMoveManager.missileBreakAnimators)
					{
					    if (missileAni.activeSelf)
					    {
					        missileAni.GetComponent<MissileBreakAnimator>().Pause();
					    }
					}
                    foreach (GameObject missile in monsterMoveManager.playerMissileList)
                    {
						if (missile.activeSelf) {
	                        missile.GetComponent<PlayerMissile>().Pause();
	                        missile.GetComponent<ParticleSystem>().Pause();
						}
                    }
				}
				
				isSkillEffectAnimationPlayed = true;
			}
			else
			{
				if(combatSkills[activateSkillIndex].HavePreEffect())
				{
					// Touches stay blocked for preEffectTime seconds (1 s by default) while the
					// pre-effect plays; time scale is not touched.
					if(preEffectTime > 0)
					{
						// 선행 이펙트 동안 패드 터치 막음. Time.TimeScale에는 0을 넣지 않는다.
						if(padTouchPossible)
						{
							padTouchPossible = false;
						}

						preEffectTime -= Time.deltaTime;
					}
					else
					{
						// 미사일 재생성.
						foreach (GameObject missile in monsterMoveManager.monsterMissileList)
						{
							missile.GetComponent<MonsterMissile>().Resume();
							missile.GetComponent<ParticleSystem>().Play();
						}
                        foreach (GameObject missileAni in monsterMoveManager.missileBreakAnimators)
                        {
                            if (missileAni.activeSelf)
                            {
                                missileAni.GetComponent<MissileBreakAnimator>().Resume();
                            }
                        }
						foreach (GameObject missile in monsterMoveManager.playerMissileList)
						{
							if (missile.activeSelf) {
								missile.GetComponent<PlayerMissile>().Resume();
								missile.GetComponent<ParticleSystem>().Play();
							}
						}
						
						// Restores the pads frozen by SkillClicked or Pause, resets the wait for
						// the next skill, and only now calls Activate.
						combatStat.GetCombat().ChangePadStatusToBefore();
						preEffectTime = 1f;
						combatSkills[activateSkillIndex].Activate();
						// After a pause during the effect, beforeStatus is SHOW_SKILL_EFFECT, so
						// the status saved before the skill sits in secondBeforeStatus.
						if(beforeStatus == StageStatus.SHOW_SKILL_EFFECT)
						{
							stageStatus = secondBeforeStatus;
						}
						else
						{
							stageStatus = beforeStatus;
						}
						padTouchPossible = true;
					}
				}
				else
				{
					combatStat.GetCombat().ChangePadStatusToBefore();
					preEffectTime = 1f;
					combatSkills[activateSkillIndex].Activate();
					if(beforeStatus == StageStatus.SHOW_SKILL_EFFECT)
					{
						stageStatus = secondBeforeStatus;
					}
					else
					{
						stageStatus = beforeStatus;
					}
					padTouchPossible = true;
				}
			}
		}
	}
	#endregion
	
	#region public method
	
	protected void ProcessPassiveActiveTimer()
	{
		// 주어진 시간마다 패시브 스킬 액티브
		if(passiveActiveTimer > 1)
		{
			// PASSIVE skill : HP_REGEN

			for(int i = 0; i < skillOpt.Count; i++)
			{
				if(skillOpt[i] == "HPRegen")
				{
					int recoveredHp = 0;
					int skillSlotNum = 0;
					
					// SKILL HP 회복
					for(int j = 0; j < 3; j++)
					{
						if(combatSkills[j].GetIconSpriteName() == "skill_icon_30")
						{
							if(GetPlayerCombatStat().GetCurrentHp(integrity) + combatSkills[j].combatSkill.buffEffectStat * GetPlayerCombatStat().GetMaxHp() < GetPlayerCombatStat().GetMaxHp())
							{
								GetPlayerCombatStat().SetCurrentHp(integrity, GetPlayerCombatStat().GetCurrentHp(integrity) + (int)(combatSkills[j].combatSkill.buffEffectStat * GetPlayerCombatStat().GetMaxHp()));
								recoveredHp += (int)(combatSkills[j].combatSkill.buffEffectStat * GetPlayerCombatStat().GetMaxHp());
							}
							else
							{
								recoveredHp += GetPlayerCombatStat().GetMaxHp() - GetPlayerCombatStat().GetCurrentHp(integrity);
								GetPlayerCombatStat().SetCurrentHp(integrity, GetPlayerCombatStat().GetMaxHp());
							}
							
							ShowPlayerHpLabel();
							
							if(recoveredHp > 0)
							{
								playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", combatSkills[j].GetIconSpriteName());
								skillSlotNum = j;
							}
						}
					}
					
					if(recoveredHp > 0)
					{
						playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + recoveredHp.ToString());
						
						playerHpBarHighLight.Warning(1);
						
						if(configSFX)
						{
							AudioSource.PlayClipAtPoint(combatSkills[skillSlotNum].skillSound, this.transform.position);
						}
						playerHealParticle.Play();
					}
					
					break;
				}
			}
			passiveActiveTimer = 0f;
		}
		
		// The timer is zeroed on a firing frame and then gets that frame's delta, so the next
		// firing comes just over a second later.
		passiveActiveTimer += Time.deltaTime;
	}

	#endregion

	#region protected method - interface CCombatEventListener

	/// <summary>
	/// Static, so it is shared by every manager instance and outlives the scene. It is keyed by
	/// finger id, with the mouse using id 1.
	/// </summary>
	private static Dictionary<int, IngameTouch> mTouches = new Dictionary<int, IngameTouch>();
	public static int currentTouchID = -1;
	public static IngameTouch currentTouch = null;

	protected void LoadSound()
	{
		tenUnitsComboSound = new List<AudioClip>();
		
		// Combo sound
		for(int i = 1; i <= 10; i++)
		{
			// Effect number n later plays entry n-1, so the order se_combo_1 to se_combo_10 must
			// hold.
			tenUnitsComboSound.Add(Resources.Load("Sound/CombatSE/ComboSE/se_combo_" + i) as AudioClip);
		}
		
		// GameStart sound
		startFightSound = Resources.Load("Sound/CombatSE/se_fight") as AudioClip;
		
		// BonusTimeActive Sound
		timeBonusActiveSound = Resources.Load("Sound/Voice/voice_bonustime") as AudioClip;

		phaseChangeSoundEffect = new PhaseChangeSoundEffect();
		phaseChangeSoundEffect.gameManager = this;
	}

	/// <summary>
	/// Counts fails, timeouts and special pads for one phase. Init sets the phase and zeroes the
	/// counters, and CheckSoundEffect picks a combo clip from them at the phase end.
	/// </summary>
	public class PhaseChangeSoundEffect
	{
		public bool soundOn;
		public Phase phase;
		public int failCount;
		public int delaytimeOutCount;
		public int specialPadCount;
		public int specialPadClear;

		public CombatPlayManager gameManager;

		public PhaseChangeSoundEffect()
		{

		}

		public void Init(bool on, Phase phase)
		{
			soundOn = on;
			this.phase = phase;
			failCount = 0;
			delaytimeOutCount = 0;
			specialPadClear = 0;
			specialPadCount = 0;
		}

		public void CheckSoundEffect()
		{
			List<int> effectNumber = new List<int>();

			if(soundOn)
			{

				// Candidates: 5 for a clean ATTACK phase, 4 for a clean DEFENCE phase, 3 for
				// exactly one fail or timeout, 7 for all 4 or 5 special pads cleared, 10 for all
				// of 6 or more cleared. For example, a clean ATTACK with 6 of 6 cleared gives {5,
				// 10}, and one is picked at random.
				if(phase == Phase.ATTACK && failCount == 0 && delaytimeOutCount == 0)
				{
					effectNumber.Add(5);
				}

				if(phase == Phase.DEFENCE && failCount == 0 && delaytimeOutCount == 0)
				{
					effectNumber.Add(4);
				}

				if(failCount + delaytimeOutCount == 1)
				{
					effectNumber.Add(3);
				}

				if(specialPadCount == specialPadClear && specialPadCount >= 4 && specialPadCount < 6)
				{
					effectNumber.Add(7);
				}

				if(specialPadCount == specialPadClear && specialPadCount >= 6)
				{
					effectNumber.Add(10);
				}

				if(effectNumber.Count > 0)
				{
					int random = 0;

					if(effectNumber.Count > 1)
					{
						// Range with integer bounds excludes the upper one, so the index always
						// falls inside the list.
						random = UnityEngine.Random.Range(0, effectNumber.Count);
					}

					AudioSource.PlayClipAtPoint(gameManager.tenUnitsComboSound[effectNumber[random] - 1], gameManager.transform.position);
				}

			}
		}

	}

	#endregion

	public void CreateMonsterDamageLabel(int val, bool isCritical, bool raidChangeScale = false)
	{
		// The label is parented to the monster's move manager so it follows the monster. The raid
		// subclass passes true for half scale.
		GameObject labelEffect = NGUITools.AddChild(this.monsterMoveManager.gameObject, Resources.Load("Ingame/Prefab/DamageLabel") as GameObject);
		labelEffect.SendMessage("SetLabelText", "-" + val);
		if (raidChangeScale) {
			labelEffect.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
		} else {
			labelEffect.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
		}
		labelEffect.transform.localPosition = new Vector3(0.00035f, -0.1134f, -0.188f);
		
		if (isCritical)
		{
			labelEffect.GetComponent<UILabel>().color = new Color(255f, 0.29296875f, 0.29296875f, 1f);
		}
	}

	public static IngameTouch GetIngameTouch(int id)
	{
		// Creates and stores an entry for an unseen id, so callers always get a touch object;
		// RemoveIngameTouch drops it on release.
		IngameTouch t = null;
		if (!mTouches.TryGetValue(id, out t))
		{
			t = new IngameTouch();
			t.pressProcessed = false;
			mTouches.Add(id, t);
		}
		return t;
	}

	public static void RemoveIngameTouch(int id)
	{
		mTouches.Remove(id);
	}

	protected void InitPadRadius()
	{
		// 화면 픽셀에 따라 pad 인식 반경 값 초기화
		padRadius = Mathf.Abs(padsList[1].GetOriginScreenPosition().x - padsList[0].GetOriginScreenPosition().x) / 2;
		
		// camera2D is replaced by the camera tagged 2DCamera; TouchProcess raycasts through it.
		camera2D = GameObject.FindWithTag("2DCamera").GetComponent<Camera>();
		foreach(Pad pad in padsList)
		{
		    collisionLength = padRadius * 1.9f;
		}
	}
	
    protected void TouchCheck()
	{
		// 패드 터치 가능하면 패드들 화면 위치 갱신
		if (padTouchPossible)
		{
			// Pad screen positions are refreshed only while touches are allowed, so frozen pads
			// keep their last positions.
			foreach(Pad pad in padsList)
			{
				pad.UpdatePadScreenPos();
			}
		}
		
		int touchCount = Input.touchCount;

		// The mouse is used only when there are no touches, and it always uses id 1.
		if(touchCount == 0)
		{
			if (Input.GetMouseButtonDown(0))
			{
				currentTouchID = 1;
				currentTouch = GetIngameTouch(currentTouchID);
				bool pressed = true;
				bool unPressed = false;
				if (pressed)
				{
					currentTouch.startPos = Input.mousePosition;
					currentTouch.pressProcessed = false;
				}
				currentTouch.currentPos = Input.mousePosition;
				if(padTouchPossible && this.stageStatus != StageStatus.LOADING)
				{
					// On mouse down the release flag is false, so this is always a press call.
					TouchProcess(pressed, unPressed && !currentTouch.pressProcessed ? true : false);
				}

				currentTouch = null;
			}
			
			if (Input.GetMouseButtonUp(0))
			{
				currentTouchID = 1;
				currentTouch = GetIngameTouch(currentTouchID);
				bool pressed = false;
				bool unPressed = true;

				currentTouch.currentPos = Input.mousePosition;
				if(padTouchPossible && this.stageStatus != StageStatus.LOADING)
				{
					// On mouse up the release goes through even if the press already cleared pads;
					// TouchProcess itself skips a release whose press was handled.
					TouchProcess(pressed, unPressed);
				}
				if(unPressed)
				{
					RemoveIngameTouch(currentTouchID);
				}
				currentTouch = null;
			}
		}
		else
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				currentTouchID = touch.fingerId;
				currentTouch = GetIngameTouch(currentTouchID);
				// Began counts as a press; Ended or Canceled counts as a release. Moved and
				// Stationary frames only update currentPos, and TouchProcess(false, false) does
				// nothing.
				bool pressed = touch.phase == TouchPhase.Began;
				bool unPressed = touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended;
				if(pressed)
				{
					currentTouch.startPos = touch.position;
					currentTouch.pressProcessed = false;
				}
				
				currentTouch.currentPos = touch.position;
				if(padTouchPossible && this.stageStatus != StageStatus.LOADING)
				{
					TouchProcess(pressed, unPressed && !currentTouch.pressProcessed ? true : false);
				}
				if(unPressed)
				{
					RemoveIngameTouch(currentTouchID);
				}

				currentTouch = null;
			}
		}
	}

	private void TouchProcess (bool pressed, bool unpressed)
	{

		if (pressed && !isTutorial)
		{
			// Any collider hit through the 2D camera (a skill effect) swallows the touch.
			Ray ray2D = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
			if(Physics.Raycast(ray2D))
			{
				// 스킬 이펙트 충돌시 처리 끝.
				return;
			}
			
			List<int> liveStateIndex = new List<int>();
			for(int i=0;i<padsList.Count;++i)
			{
				if (padsList[i].IsLive())
					liveStateIndex.Add(i);
			}
			bool masterCheck = false;
			
			for(int i = 0; i < skillOpt.Count; i++)
			{
				if(skillOpt[i] == "TouchMaster")
				{
					masterCheck = true;
					break;
				}
			}
			
			if(liveStateIndex.Count > 0)
			{
				List<float> collectionTouchLocationWithLive = new List<float>();
				for(int i = 0; i < liveStateIndex.Count; i++)
				{
					// Distance from each live pad to the midpoint of start and current; on a press
					// both are the same point.
					collectionTouchLocationWithLive.Add(Vector3.Distance(padsList[liveStateIndex[i]].screenPos,new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0)));
				}
				
				int nearLocationIndex = 0;
				for(int i = 0; i < collectionTouchLocationWithLive.Count; i++)
				{
					if(collectionTouchLocationWithLive[i] < collectionTouchLocationWithLive[nearLocationIndex])
					{
						nearLocationIndex = i;
					}
				}
				
				// A press counts only within 1.5 padRadius of the nearest live pad.
				if(collectionTouchLocationWithLive[nearLocationIndex] < padRadius * 1.5f)
				{
					if(padsList[liveStateIndex[nearLocationIndex]].status == PadStatus.POSSIBLE_TOUCH_DELAY)
					{
						if(masterCheck)
						{
							currentTouch.pressProcessed = TouchMasterActivate(liveStateIndex[nearLocationIndex]);
						}
						else
						{
							// A slice pad, or a tap pad with a live slice pad within 3 radii, is
							// left for the release so a swipe can start on it.
							if(padsList[liveStateIndex[nearLocationIndex]].padType != PadType.SLICE)
							{
								if (!ExistOutDirectionSlicePad(liveStateIndex[nearLocationIndex]))
									currentTouch.pressProcessed = padsList[liveStateIndex[nearLocationIndex]].ClearTouched(currentTouch.currentPos.x, currentTouch.currentPos.y);
							}
							else
							{
								currentTouch.pressProcessed = false;
							}
							
						}
					}
					else
					{
						// A live pad that is not yet touchable clears nothing, unless TouchMaster
						// turns the press into an area clear.
						if(masterCheck)
						{
							currentTouch.pressProcessed = TouchMasterActivate(liveStateIndex[nearLocationIndex]);
						}
					}
				}
				else
				{
					// Too far from any live pad: with TouchMaster, the pad nearest by home
					// position becomes the centre of an area clear; without it, the press does
					// nothing.
					if(masterCheck)
					{
						List<float> collectionTouchLocationWithAll = new List<float>();
						for(int i = 0; i < padsList.Count; i++)
						{
							collectionTouchLocationWithAll.Add(Vector3.Distance(padsList[i].GetOriginScreenPosition(),new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0)));
						}
						
						int nearestLocationIndex = 0;
						for(int i = 0; i < collectionTouchLocationWithAll.Count; i++)
						{
							if(collectionTouchLocationWithAll[i] < collectionTouchLocationWithAll[nearestLocationIndex])
							{
								nearestLocationIndex = i;
							}
						}
						currentTouch.pressProcessed = TouchMasterActivate(nearestLocationIndex);
					}
				}
			}
		}
		else if (unpressed && !currentTouch.pressProcessed)
		{
			if(!isTutorial)
			{
				// Release of a touch whose press cleared nothing: first try a slice starting at
				// the nearest pad, then a slice along the swipe line, then treat a short swipe as
				// a tap.
				Direction direction = DirectionCheck(currentTouch.startPos.x, currentTouch.startPos.y, currentTouch.currentPos.x, currentTouch.currentPos.y);

				List<float> distanceStartPos = new List<float>();
				// 시작지점에서 가장 가까운 패드 찾기.
				for(int i = 0; i < padsList.Count; i++)
				{
					// Measured over every pad, live or not, from the start point only.
					distanceStartPos.Add(Vector3.Distance(padsList[i].screenPos, new Vector3(currentTouch.startPos.x, currentTouch.startPos.y, 0)));
				}
				
				int nearestStartIndex = 0;
				for(int i = 0; i < distanceStartPos.Count; i++)
				{
					if(distanceStartPos[i] < distanceStartPos[nearestStartIndex])
					{
						nearestStartIndex = i;
					}
				}
				// The pad nearest the start, within 2 radii, is cut at once if it is a slice pad
				// facing the swipe direction.
				if (distanceStartPos[nearestStartIndex] < padRadius * 2f && padsList[nearestStartIndex].padType == PadType.SLICE && padsList[nearestStartIndex].direction == direction) {
					padsList[nearestStartIndex].Sliced();
					return;
				}
				
				List<float> calculateDistance = new List<float>();
				for(int i = 0; i < padsList.Count; i++)
				{
					// Distance from each pad to the closest point on the swipe segment.
					calculateDistance.Add(Vector3.Distance(Math3d.ProjectPointOnLineSegment(new Vector3(currentTouch.startPos.x, currentTouch.startPos.y, 0), new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0), padsList[i].screenPos), padsList[i].screenPos));
				}
				
				List<int> candidateSlicePad = new List<int>();
				for (int i=0;i<padsList.Count;++i)
				{
					if (padsList[i].padType == PadType.SLICE && padsList[i].direction==direction)
						candidateSlicePad.Add(i);
				}

				List<int> finalSlicedPad = new List<int>();
				for (int i=0;i<candidateSlicePad.Count;++i)
				{
					int padNumber = candidateSlicePad[i];
					// A slice pad in the swipe direction within √2 radii (about 1.41x) of the line
					// is a candidate.
					if (calculateDistance[padNumber] < padRadius * Mathf.Sqrt(2f))
					{
						finalSlicedPad.Add(padNumber);
					}
				}
				
				if(finalSlicedPad.Count > 0)
				{
					// Candidates are sorted by distance from the start point; only the nearest one
					// is cut per swipe.
					finalSlicedPad.Sort(
						delegate(int a, int b)
						{
							return distanceStartPos[a] > distanceStartPos[b] ? 1 : distanceStartPos[a] == distanceStartPos[b] ? 0 : -1;
						});
					
					padsList[finalSlicedPad[0]].Sliced();
				}
				else
				{
					float distance = Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y);
					// No slice hit: a swipe shorter than 2 radii is handled as a tap, and a longer
					// one does nothing.
					if (distance < 2f * padRadius)
					{
						Ray ray2D = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						if(Physics.Raycast(ray2D))
						{
							// 스킬 이펙트 충돌시 처리 끝.
							return;
						}
						
						List<int> liveStateIndex = new List<int>();
						for(int i=0;i<padsList.Count;++i)
						{
							if (padsList[i].IsLive())
								liveStateIndex.Add(i);
						}
						if(liveStateIndex.Count > 0)
						{
							List<float> collectionTouchLocationWithLive = new List<float>();
							for(int i = 0; i < liveStateIndex.Count; i++)
							{
								collectionTouchLocationWithLive.Add(Vector3.Distance(padsList[liveStateIndex[i]].screenPos,new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0)));
							}
							
							int nearestLocationIndex = 0;
							for(int i = 0; i < collectionTouchLocationWithLive.Count; i++)
							{
								if(collectionTouchLocationWithLive[i] < collectionTouchLocationWithLive[nearestLocationIndex])
								{
									nearestLocationIndex = i;
								}
							}
							// The tap clears the nearest live pad only if it is within 1.5 radii
							// and touchable.
							if(collectionTouchLocationWithLive[nearestLocationIndex] < padRadius * 1.5f 
							    && padsList[liveStateIndex[nearestLocationIndex]].status == PadStatus.POSSIBLE_TOUCH_DELAY)
							{
								padsList[liveStateIndex[nearestLocationIndex]].ClearTouched(currentTouch.currentPos.x, currentTouch.currentPos.y);
							    return;
							}
						}

						// Otherwise it is a miss. The index of the first pad that is not live
						// picks which pad's miss sound plays; with every pad live, no miss is
						// recorded.
						for(int i=0;i<padsList.Count;++i)
						{
							if (!padsList[i].IsLive())
							{
								MissTouched(i, currentTouch.currentPos.x, currentTouch.currentPos.y);
								break;
							}
						}
					}
				}
			}
			else
			{
				// Tutorial steps accept only the move each step asks for: steps 4 and 6 want a tap
				// within 100 pixels of their pad, and step 5 wants a swipe over 100 pixels in the
				// pad's direction with its midpoint within 292.5 of the pad.
				switch (tutorialObject.GetComponent<CombatTutorial>().playStep)
				{
				case 4:
					// 터치
					{
						if(Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 100f)
						{
							Ray ray2D = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
							if(Physics.Raycast(ray2D))
							{
								// 스킬 이펙트 충돌시 처리 끝.
								return;
							}
							
							float distanceFirst = Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step2Pads[0].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
							
							
							if(distanceFirst < 100f)
							{
								tutorialObject.GetComponent<CombatTutorial>().step2Pads[0].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y);
							}
						}
					}
					break;
				case 5:
					if(Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) > 100f)
					{
						float distanceSecond = Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step2Pads[1].screenPos, new Vector3((currentTouch.currentPos.x + currentTouch.startPos.x) / 2f, (currentTouch.currentPos.y + currentTouch.startPos.y) / 2f, 0));
						Direction direction = DirectionCheck(currentTouch.startPos.x, currentTouch.startPos.y, currentTouch.currentPos.x, currentTouch.currentPos.y);
						
						if(tutorialObject.GetComponent<CombatTutorial>().step2Pads[1].direction == direction && distanceSecond < 292.5f)
						{
							tutorialObject.GetComponent<CombatTutorial>().step2Pads[1].Sliced();
						}
					}
					break;
				case 6:
					if(Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 100f)
					{
						Ray ray2D = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						if(Physics.Raycast(ray2D))
						{
							// 스킬 이펙트 충돌시 처리 끝.
							return;
						}
						float distanceThird = Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step2Pads[2].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						
						if(distanceThird < 100f)
						{
							tutorialObject.GetComponent<CombatTutorial>().step2Pads[2].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y);
						}
					}
					break;
				case 11:
					if(Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 100f)
					{
						Ray ray2D = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						if(Physics.Raycast(ray2D))
						{
							// 스킬 이펙트 충돌시 처리 끝.
							return;
						}
						
						// Steps 11 and 17 touch whichever of their listed pads is nearest, with no
						// distance limit.
						List<float> tutorial4Distance = new List<float>(6);

						for(int i = 0; i < tutorialObject.GetComponent<CombatTutorial>().step4Pads.Count; i++)
						{
							tutorial4Distance.Add(Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step4Pads[i].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0)));
						}
						
						int shortest = 0;
						for(int i = 0; i < tutorial4Distance.Count; i++)
						{
							if(tutorial4Distance[i] < tutorial4Distance[shortest])
							{
								shortest = i;
							}
						}
						
						tutorialObject.GetComponent<CombatTutorial>().step4Pads[shortest].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y);
					}
					break;
				case 17:
					if(Mathf.Sqrt(currentTouch.delta.x * currentTouch.delta.x + currentTouch.delta.y * currentTouch.delta.y) < 100f)
					{
						Ray ray2D = camera2D.ScreenPointToRay(new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0));
						if(Physics.Raycast(ray2D))
						{
							// 스킬 이펙트 충돌시 처리 끝.
							return;
						}
						
						List<float> tutorial6Distance = new List<float>(6);
						
						for(int i = 0; i < tutorialObject.GetComponent<CombatTutorial>().step4Pads.Count; i++)
						{
							tutorial6Distance.Add(Vector3.Distance(tutorialObject.GetComponent<CombatTutorial>().step5Pads[i].screenPos, new Vector3(currentTouch.currentPos.x, currentTouch.currentPos.y, 0)));
						}
						
						int shortest = 0;
						for(int i = 0; i < tutorial6Distance.Count; i++)
						{
							if(tutorial6Distance[i] < tutorial6Distance[shortest])
							{
								shortest = i;
							}
						}
						
						tutorialObject.GetComponent<CombatTutorial>().step5Pads[shortest].Touched(currentTouch.currentPos.x, currentTouch.currentPos.y);
					}
					break;
				}
			}
		}
	}
	
    private Direction DirectionCheck(float sx, float sy, float ex, float ey)
	{
		// Deltas are start minus end, and the angle to +x ignores the sign of y. For (100,100) to
		// (110,300), the angle is about 87° and deltaY is -200, so UP. For (100,100) to (300,110),
		// the angle is about 3° and deltaX is -200, so RIGHT. Angles of exactly 45 or 135, or
		// deltaY exactly 20 on a vertical swipe, give NONE.
		int deltaX = Mathf.RoundToInt(sx - ex);
		int deltaY = Mathf.RoundToInt(sy - ey);
		
		Vector3 unitDirectionVector = new Vector3(1f, 0f, 0f);
		Vector3 directionVector = new Vector3(ex - sx, ey - sy, 0f);
		
		float angle = Vector3.Angle(unitDirectionVector, directionVector);
		
		if(deltaY < 20f && angle > 45f && angle < 135f)		// 위 이동
		{
			return Direction.UP;
		}
		else if(deltaY > 20f && angle > 45f && angle < 135f)	// 아래 이동
		{
			return Direction.DOWN;
		}
		else if(deltaX > 20f && angle > 135f)	// 왼쪽 이동
		{
			return Direction.LEFT;
		}
		else if(deltaX < 30f && angle < 45f)	// 오른쪽 이동
		{
			return Direction.RIGHT;
		}
		else
		{
			return Direction.NONE;
		}
	}

	public void ShowPlayerHpLabel()
	{
		// The bar shows current over max HP. The label adds the HPBoost share, buffEffectStat
		// times the slot's original HP, taken from the last matching slot. For example, cur 1200,
		// max 1500, stat 0.25 and origin 1200 gives "1,200 / 1,500(+300)".
		playerHpBar.sliderValue = playerCombatStat.GetCurrentHp(integrity) / (float)playerCombatStat.GetMaxHp();
		
		bool hpBoostCheck = false;
		int boostedValue = 0;
		for(int i = 0; i < skillOpt.Count; i++)
		{
			if(skillOpt[i] == "HPBoost")
			{
				for(int j = 0; j < 3; j++)
				{
					if(combatSkills[j].GetIconSpriteName() == "skill_icon_18")
					{
						hpBoostCheck = true;
						boostedValue = Mathf.RoundToInt((float)combatSkills[j].combatSkill.buffEffectStat * (float)combatSkills[j].GetOriginHp());
					}
					if(combatSkills[j].GetIconSpriteName() == "skill_icon_42")
					{
						hpBoostCheck = true;
						// In the raid, a skill_icon_42 boost also adds dotDamageMultiply to the
						// factor.
						if(this is RaidCombatManager)
						{
							boostedValue = Mathf.RoundToInt((float)(combatSkills[j].combatSkill.buffEffectStat + combatSkills[j].combatSkill.dotDamageMultiply) * (float)combatSkills[j].GetOriginHp());
						}
						else
						{
							boostedValue = Mathf.RoundToInt((float)combatSkills[j].combatSkill.buffEffectStat * (float)combatSkills[j].GetOriginHp());
						}
					}
				}
			}
		}
		
		if(!hpBoostCheck)
		{
			playerHpLabel.text = playerCombatStat.GetCurrentHp(integrity).ToString("N0") + " / " + playerCombatStat.GetMaxHp().ToString("N0");
		}
		else
		{
			playerHpLabel.text = playerCombatStat.GetCurrentHp(integrity).ToString("N0") + " / " + playerCombatStat.GetMaxHp().ToString("N0") + "(+" + boostedValue.ToString("N0") + ")";
		}
		playerHpLabel.gameObject.SetActive(true);
	}
	
	public void ShowEnemyHpLabel()
	{
		enemyHpBar.sliderValue = enemyCombatStat.GetCurrentHp(integrity) / (float)enemyCombatStat.GetMaxHp();
		enemyHpLabel.text = enemyCombatStat.GetCurrentHp(integrity).ToString("N0") + " / " + enemyCombatStat.GetMaxHp().ToString("N0");
		enemyHpLabel.gameObject.SetActive(true);
	}

    /// <summary>
    /// 플레이어에게 데미지를 입히는 함수
    /// isCritical은 치명타 연산에 대한 Flag
    /// </summary>
    /// <param name="isCritical">If set to <c>true</c> is critical.</param>
    /// <param name="damagePercent">Damage percent.</param>
	public virtual void DamageToPlayer(bool isCritical, float damagePercent)
	{
		// The roll is 90% to 110% of enemy attack, then scaled by damagePercent; a critical adds
		// the critical factor. For example, attack 100 rolls 104, 0.5 percent gives 52, and a 0.5
		// critical factor gives 78.
		int receiveDamage = Mathf.RoundToInt(UnityEngine.Random.Range(enemyCombatStat.GetAttackPower() * 0.9f, enemyCombatStat.GetAttackPower() * 1.1f));
		receiveDamage = Mathf.RoundToInt(receiveDamage * damagePercent);
		if (isCritical)
		{
			receiveDamage = Mathf.RoundToInt(receiveDamage + receiveDamage * enemyCombatStat.GetCriticalFactor());
		}
		DamageToPlayer(receiveDamage);
	}

	/// <summary>
	/// An Invincibility skill of the player's takes the damage; at 0 HP the player is dead.
	/// </summary>
	public virtual void DamageToPlayer(int damage)
	{
		// Ignored once a result has started, so hits during the end banner change nothing.
		if (wasCallCoroutineStageResult == false)
		{
			playerHpBarHighLight.Warning();

			int receiveDamage = damage;
			for (int i = 0; i < skillOpt.Count; i++)
			{
				// With the Invincibility option, a matching slot turns the hit to 0 and shows the
				// invincible highlight instead.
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
			playerCombatStat.ModifyHp(integrity, receiveDamage * -1);
			ShowPlayerHpLabel();

			// PlayerDead runs as soon as current HP reads 0 after the hit.
			if (playerCombatStat.GetCurrentHp(integrity) == 0)
			{
				PlayerDead();
			}
		}
	}
	
	 
    /// <summary>
    /// 몬스터에게 데미지를 입히는 부분
    /// critical hit 공격에 대한 Flag 처리.
    /// </summary>
    /// <param name="isCritical">If set to <c>true</c> is critical.</param>
	public virtual void DamageToEnemy(bool isCritical)
	{
		// During OFFENCE, each of these icon names found in skillOpt flashes its buff icon on
		// every hit.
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

		// The same 90% to 110% roll as DamageToPlayer, based on the player's attack and critical
		// factor.
		int damage = Mathf.RoundToInt(UnityEngine.Random.Range(playerCombatStat.GetAttackPower() * 0.9f, playerCombatStat.GetAttackPower() * 1.1f));
		if (isCritical)
		{
			damage = Mathf.RoundToInt(damage + damage * playerCombatStat.GetCriticalFactor());
		}
		DamageToEnemy(damage, isCritical, true);
	}

	/// <summary>
	/// DamageToEnemy plays the full hit effect, while DamageToEnemyNoEffect changes HP and label
	/// only; both are never critical.
	/// </summary>
	public virtual void DamageToEnemy(int damage)
	{
		DamageToEnemy(damage, false, true);
	}

	public virtual void DamageToEnemyNoEffect(int damage)
	{
		DamageToEnemy(damage, false, false);
	}

	/// <summary>
	/// A monster under Invincibility takes 0; the effect flag adds the hit animation, sound and
	/// damage label (the raid boss's at half size).
	/// </summary>
	private void DamageToEnemy(int damage, bool isCritical, bool effect)
	{
		// After the result latch, damage to the monster is ignored as well.
		if (wasCallCoroutineStageResult == false)
		{
			// A monster Invincibility option turns every hit to 0 and flashes its icon.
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
				CreateMonsterDamageLabel(damage, isCritical, this is RaidCombatManager);
			}

			ShowEnemyHpLabel();
			// Checked after every hit; MonsterDead acts only on the first time HP reads 0.
			MonsterDead();
		}
	}

	/// <summary>
	/// The fight stops in GAME OVER and the stage result, unless an unused Revive skill brings the
	/// player back: HP at its share of the maximum, fresh pads, the next phase after 1 s.
	/// </summary>
	protected virtual void PlayerDead()
	{
		// The latch is set first, so the time-over or death path runs only once; a Revive clears
		// it again through BeginCombat.
		if (wasCallCoroutineStageResult == false)
		{
			wasCallCoroutineStageResult = true;

			combatStat.EndCombat();
			stageStatus = StageStatus.NONE;
			ResetSkill(false);
			SetButtonsEnable(false);
			padTouchPossible = false;

			// Revive works once per stage. HP is max times buffEffectStat, so 2000 and 0.3 give
			// 600. Pads reset, the phase changes, and BeginCombat restarts after 1 s.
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
						// Set to full first; ShowPlayerHpLabel then sets it to the real ratio.
						playerHpBar.sliderValue = 1;
						ShowPlayerHpLabel();
						playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + revivedHp.ToString());
						foreach (Pad pad in padsList)
						{
							pad.Init();
						}
						combatStat.PhaseChange();
						StartCoroutine(BeginCombat(1.0f));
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

			// The GAME OVER banner and 3D fade are shown before the subclass's result coroutine
			// starts.
			StartCoroutine(ProcessStageResult());
		}
	}

	/// <summary>
	/// At 0 HP the monster falls, once: the fight stops and EnemyDefeated says what follows.
	/// </summary>
	protected virtual void MonsterDead()
	{
		// monsterLive makes this one-shot per fight; the clock stops, skills reset and touches end
		// before EnemyDefeated decides what comes next.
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

			EnemyDefeated();
		}
	}

	/// <summary>
	/// The fallen monster wins the fight: the stage result follows.
	/// </summary>
	protected virtual void EnemyDefeated()
	{
		// Both status fields are set to NONE so nothing resumes into the fight; the win is
		// recorded before the result coroutine starts.
		stageStatus = StageStatus.NONE;
		beforeStatus = StageStatus.NONE;
		wasCallCoroutineStageResult = true;
		winning = true;
		combatResult.Win();
		StartCoroutine(ProcessStageResult());
	}

	public void PlayerHpSliding()
	{
		// 플레이어 체력바 슬라이딩 완료 여부 판단하는 함수. 
		if (HpBarSlidingWait == true)
		{
			HpBarSlidingWait = false;
		}
	}

    /// <summary>
    /// 콤보 갯수 증가 시키는 함수
    /// </summary>
    /// <param name="count">Count.</param>
	public void AddComboCount(int count)
	{
		// HealCombination fires on any hit once combo was already 10 or more before this hit. It
		// heals buffEffectStat times max HP for each skill_icon_31 slot, capped at max HP.
		int addCount = count;
		
		// 패시브 스킬 - COMBINATION 처리 
		for(int i = 0; i < skillOpt.Count; i++)
		{
			if(skillOpt[i] == "HealCombination" && comboCount >= 10)
			{
				int recoveredHp = 0;
				int skillSlotNum = -1;
				
				for(int j = 0; j < 3; j++)
				{
					if(combatSkills[j].GetIconSpriteName() == "skill_icon_31")
					{
						recoveredHp += (int)(combatSkills[j].combatSkill.buffEffectStat * GetPlayerCombatStat().GetMaxHp());
						skillSlotNum = j;
					}
				}
				
				if(playerCombatStat.GetCurrentHp(integrity) + recoveredHp < playerCombatStat.GetMaxHp())
				{
					playerCombatStat.SetCurrentHp(integrity, playerCombatStat.GetCurrentHp(integrity) + recoveredHp);
				}
				else
				{
					recoveredHp = playerCombatStat.GetMaxHp() - playerCombatStat.GetCurrentHp(integrity);
					playerCombatStat.SetCurrentHp(integrity, playerCombatStat.GetMaxHp());
				}
				
				if(recoveredHp > 0)
				{
					playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + recoveredHp.ToString());
					
					playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_31");
					playerHealParticle.Play();
					
					playerHpBarHighLight.Warning(1);
					
					if(configSFX)
					{
						AudioSource.PlayClipAtPoint(combatSkills[skillSlotNum].skillSound, this.transform.position);
					}
				}
				
				comboLabel.color = new Color(255f, 0f, 0f, 255f);
				ShowPlayerHpLabel();
				break;
			}
		}
		
		// The combo and the time bonus count move only if the integrity checker approves the
		// change; otherwise the rest of the method runs on the old count.
		if(integrity.IsIntegrityValue("CB", comboCount, comboCount + addCount)) {
            comboCount = comboCount + addCount;
			timeBonusCount += addCount;
        }

        // 하이라이트 처리
		if(comboCount == 5 || comboCount == 10)
		{
			comboBonusHighlight.Highlighting();

			skillPointHighlight.SetActive(true);
			AddSkillCount(1);
		}
		else if(comboCount == 15 || comboCount == 20)
		{
			comboBonusHighlight.Highlighting();

			skillPointHighlight.SetActive(true);
			AddSkillCount(2);
		}
		else if(comboCount == 25)
		{
			comboBonusHighlight.Highlighting();

			skillPointHighlight.SetActive(true);
			AddSkillCount(3);
		}
		else if(comboCount >= 30 && comboCount % 10 == 0)
		{
			comboBonusHighlight.Highlighting();

			skillPointHighlight.SetActive(true);
			AddSkillCount(5);
		}

        // 콤보에 따른 보너스 바 채움 정도.
		if (comboCount < 5)
		{
			comboBonusSlider.sliderValue = 1f - ((5 - comboCount) / 5f);
		}
		else if (comboCount >= 5 && comboCount < 10)
		{
			comboBonusSlider.sliderValue = 1f - ((10 - comboCount) / 5f);
		}
		else if (comboCount >= 10 && comboCount < 15)
		{
			comboBonusSlider.sliderValue = 1f - ((15 - comboCount) / 5f);
		}
		else if (comboCount >= 15 && comboCount < 20)
		{
			comboBonusSlider.sliderValue = 1f - ((20 - comboCount) / 5f);
		}
		else if (comboCount >= 20 && comboCount < 25)
		{
			comboBonusSlider.sliderValue = 1f - ((25 - comboCount) / 5f);
		}
		else if (comboCount >= 25 && comboCount < 30)
		{
			comboBonusSlider.sliderValue = 1f - ((30 - comboCount) / 5f);
		}
		else
		{
			comboBonusSlider.sliderValue = 1f - ((10 - comboCount % 10) / 10f);
		}

        // 콤보 회수에 따른 링 뿅뿅 소리들
		if((configSFX && comboCount >= 10 && comboCount % 10 < 3))
		{
			if(comboCount % 10 == 0 )
			{
				AudioSource.PlayClipAtPoint(ComboSound[UnityEngine.Random.Range(0, ComboSound.Count)], this.transform.position);
			}
			else
			{
				if(UnityEngine.Random.Range(0, 2) == 0)
				{
					AudioSource.PlayClipAtPoint(ComboSound[UnityEngine.Random.Range(0, ComboSound.Count)], this.transform.position);
				}
			}
		}
		
		// 타임 보너스 체크
		if(timeBonusSlider != null && combatTimeInt != 0)
		{
			if(timeBonusCount >= 10 && bonusTimeInt == 0)
			{
				// 1초 ON
				AddTimeBonus(1f);
			}
			if(timeBonusCount >= 30 && bonusTimeInt == 1)
			{
				// 2초 ON
				AddTimeBonus(2f);
			}
			if(timeBonusCount >= 50 && bonusTimeInt == 2)
			{
				// 3초 ON
				AddTimeBonus(3f);
			}
			if(timeBonusCount >= 70 && bonusTimeInt == 3)
			{
				// 4초 ON
				AddTimeBonus(4f);
			}
			if(timeBonusCount >= 100 && bonusTimeInt == 4)
			{
				// 5초 ON
				AddTimeBonus(5f);
				
				timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().Reset();
				timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().enabled = true;
			}
		}

		comboLabel.text = comboCount.ToString();

		// 50콤보 이상이면 배경 색 이펙트.
		if(bgColorEffect != null && comboCount >= 50)
		{
			// From 50 combos on, every hit replays the background colour effect.
			bgColorEffect.PlayColorEffect();
		}
		
		if(!isTutorial)
		{
			SetMaxComboToResult();
		}
	}

	private void AddTimeBonus(float time)
	{
		bonusTime = time;
		bonusTimeInt = Mathf.CeilToInt(bonusTime);
		// The slider shows the banked tier out of 5; 3 s gives 0.6.
		timeBonusSlider.sliderValue = bonusTimeInt / 5f;
		timeBonusHighlight.gameObject.SetActive(true);

		if(configSFX)
		{
			AudioSource.PlayClipAtPoint(resumeCountSound, this.transform.position);
		}
	}

	//timebonus 보너스 사용 판단 함수 use, 판단하는 변수. 
	protected void TimeBonusSetting(bool use, bool tweenReset)
	{
		// Turning bonus mode on marks it used and plays the voice only when tweenReset is also
		// set. Turning it off wipes the bonus values only if a bonus was actually used.
		if(use)
		{
			this.timeBonusUsed = true;
			if(tweenReset && configSFX)
			{
				AudioSource.PlayClipAtPoint(timeBonusActiveSound, this.transform.position);
			}
		}
		else
		{
			if(timeBonusUsed)
			{
				ResetTimeBonusValue();
				timeBonusCount = 0;
				timeBonusUsed = false;
			}
		}
		
		if(roundTitleLabel != null)
		{
			// Round labels and the bonus title swap, so only one of them shows at a time.
			roundTitleLabel.gameObject.SetActive(!use);
		}
		
		if(roundLabel != null)
		{
			roundLabel.gameObject.SetActive(!use);
		}
		
		if(timeBonusTitle != null)
		{
			this.timeBonusTitle.SetActive(use);
		}
		
		if(use)
		{
			combatTimeLabel.color = originBonusTimeColor;
			combatTimeLabel.effectColor = originBonusTimeOutlineColor;
		}
		else
		{
			combatTimeLabel.color = originCombatTimeColor;
			combatTimeLabel.effectColor = originCombatTimeOutlineColor;
		}
		
		if(timeBonusSlider != null)
		{
			if(tweenReset)
			{
				timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().Reset();
				timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().enabled = false;
			}
		}
	}

	//Ebabled false. 시키는 함수
	public void SkillPointHighLightEnd()
	{
		this.skillPointHighlight.SetActive(false);
	}
	
    /// <summary>
    /// 콤보 카운팅 초기화 하는 함수
    /// </summary>
	public void InitComboCount()
	{
		// The combo drops to 0 only if the integrity checker approves; the label then shows
		// whatever value remains.
		if(integrity.IsIntegrityValue("CB", comboCount, 0)) {
			comboCount = 0;
		}
		comboBonusSlider.sliderValue = 0;
		comboLabel.color = originComboLabelColor;
		comboLabel.text = comboCount.ToString();
		
		// 컴보 초기화가 되면 타임 보너스 초기화.
		if(timeBonusSlider != null && combatTimeInt != 0)
		{
			ResetTimeBonusValue();
		}
	}
	
    /// <summary>
    /// 타임 보너스 초기화
    /// </summary>
	public void ResetTimeBonusValue()
	{
		this.timeBonusCount = 0;
		bonusTime = 0f;
		bonusTimeInt = Mathf.CeilToInt(bonusTime);
		this.timeBonusSlider.sliderValue = bonusTimeInt / 5f;
		
		this.timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().Reset();
		this.timeBonusSlider.foreground.gameObject.GetComponent<TweenAlpha>().enabled = false;
	}
	
    /// <summary>
    /// Gets the combo count.
    /// 현제 combo 출력 
    /// </summary>
    /// <returns>The combo count.</returns>
	public int GetComboCount()
	{
		// A combo value that fails the integrity check reads as 0; GetSkillPoint does the same for
		// skill points.
		if(integrity.IsRightValue("CB", comboCount))
		{
			return comboCount;
		}
		return 0;
	}
	
    /// <summary>
    /// 스킬 포인트 초기화 하는 코드
    /// </summary>
    protected void ResetSkillCount()
	{
		if (integrity.IsIntegrityValue("SP", skillPoint, 0))
		{
			skillPoint = 0;
			skillPointLabel.text = skillPoint.ToString();
		}
	}
	
    /// <summary>
    /// 스킬 포인트 증가시키는 함수
    /// CountBonus 스킬의 유무에 따라서 증가시킬 수량이 변경됨.
    /// </summary>
    /// <param name="count">Count.</param>
	public void AddSkillCount(int count)
	{
		int addCount = count;
		
		for(int i = 0; i < skillOpt.Count; i++)
		{
			// Each active skill_icon_22 slot adds one more point. The "+N" label and highlight
			// show whenever the CountBonus option is present, even if no slot is active.
			if(skillOpt[i] == "CountBonus")
			{
				for(int j = 0; j < 3; j++)
				{
					if(combatSkills[j].GetIconSpriteName() == "skill_icon_22" && combatSkills[j].IsActive())
					{
						playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_22");
						addCount++;
						
						if(configSFX)
						{
							AudioSource.PlayClipAtPoint(combatSkills[j].skillSound, this.transform.position);
						}
					}
				}
				
				GameObject labelEffect = NGUITools.AddChild(this.padDisplayPanel, Resources.Load("Ingame/Skill/HPToSkillCountEffectLabel") as GameObject);
				labelEffect.transform.localScale = new Vector3(30f, 30f, 30f);
				labelEffect.transform.Translate(-0.6f, -0.7f, -2f);
				labelEffect.SendMessage("SetLabelText", "+" + addCount);
				
				this.skillPointHighlight.SetActive(true);
			}
		}

		// 스킬 포인트 증가
		if (integrity.IsIntegrityValue("SP", skillPoint, skillPoint + addCount)) {
            skillPoint = skillPoint + addCount;
        }

		// Gains of 20 or more count up on the label over 0.5 s instead of jumping.
		if(addCount < 20)
		{
			skillPointLabel.text = skillPoint.ToString();
		}
		else
		{
			skillPointLabel.gameObject.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, skillPoint, 0, 0.5f);
		}
	}
	
    /// <summary>
    /// 스킬 포인트 감소 시키는 
    /// </summary>
    /// <param name="count">Count.</param>
	public void DecreaseSkillCount(int count)
	{
		// The cost is applied whenever the integrity checker approves; this method does not
		// compare it with the points held.
		if (integrity.IsIntegrityValue("SP", skillPoint, skillPoint - count)) {
            skillPoint = skillPoint - count;
        }
		skillPointLabel.text = skillPoint.ToString();
	}
	
	
    /// <summary>
    /// Gets the skill point.
    /// </summary>
    /// <returns>The skill point.</returns>
    public int GetSkillPoint()
	{
		if (integrity.IsRightValue("SP", skillPoint))
		{
			return skillPoint;
		}
		return 0;
	}
	
    /// <summary>
    /// 1번 슬롯 스킬 발동 처리
    /// </summary>
	public void Skill1ButtonClick()
	{
		SkillClicked(0);
	}
	
    /// <summary>
    /// 2번 슬롯 스킬 발동 처리
    /// </summary>
	public void Skill2ButtonClick()
	{
		SkillClicked(1);
	}

    /// <summary>
    /// 3번 슬롯 스킬 발동 처리
    /// </summary>
	public void Skill3ButtonClick()
	{
		SkillClicked(2);
	}
	
    /// <summary>
    /// 스킬 버튼 클릭시 처리
    /// 해당 버튼에 있는 스킬 발동 처리 및 다른 슬롯에 있는 스킬 cooldown 처리.
    /// </summary>
    /// <param name="slotNum">Slot number.</param>
	protected void SkillClicked(int slotNum)
	{
		// The other two slots in ring order; for example, slot 2 gives slots 0 and 1.
		int slotNum1 = (slotNum+1)%3;
		int slotNum2 = (slotNum+2)%3;

		// Skills work only when unpaused, with both sides alive, in a combat status. The cost is
		// the skill's required combo count, taken from skill points.
		if(!isPause && playerCombatStat.GetCurrentHp(integrity) > 0 && enemyCombatStat.GetCurrentHp(integrity) > 0 && IsCombatPhase())
		{
			// 누른 슬롯의 카드 애니메이션 처리.
			playerCardTween[slotNum].Reset();
			playerCardTween[slotNum].Play(true);
			
			playerCardTween[slotNum].gameObject.GetComponent<TweenScale>().Reset();
			playerCardTween[slotNum].gameObject.GetComponent<TweenScale>().Play(true);
			
			DecreaseSkillCount(combatSkills[slotNum].GetRequireComboCount());
			
			#region skill process

			// 발동된 스킬 처리
			
			if(configSFX)
			{
				AudioSource.PlayClipAtPoint(this.audioClipSkillButton, this.transform.position, 0.5f);
			}
			
			// 쿨타임 버튼 여러개 처리.
			skillButtons[slotNum].GetComponent<SkillButtonScript>().StartCool();
			// The pressed slot starts its own cool time. Another slot with the same activate type
			// (not NONE) shares the pressed skill's cool time; a slot of a different type gets
			// only the global cool time.
			if(combatSkills[slotNum].skillActivateType != SkillActivateType.NONE && combatSkills[slotNum].skillActivateType == combatSkills[slotNum1].skillActivateType)
			{
				skillButtons[slotNum1].GetComponent<SkillButtonScript>().StartCool(combatSkills[slotNum].GetCoolTime());
			}
			else
			{
				skillButtons[slotNum1].GetComponent<SkillButtonScript>().StartGlobalCool();
			}
			if(combatSkills[slotNum].skillActivateType != SkillActivateType.NONE && combatSkills[slotNum].skillActivateType == combatSkills[slotNum2].skillActivateType)
			{
				skillButtons[slotNum2].GetComponent<SkillButtonScript>().StartCool(combatSkills[slotNum].GetCoolTime());
			}
			else
			{
				skillButtons[slotNum2].GetComponent<SkillButtonScript>().StartGlobalCool();
			}
			
			// The status to return to is saved and the pads frozen. The skill itself is activated
			// later by ProcessShowSkillEffect, not here.
			if(stageStatus != StageStatus.SHOW_SKILL_EFFECT)
			{
				beforeStatus = stageStatus;
				combatStat.GetCombat().ChangePadStatusToNone();
			}
			stageStatus = StageStatus.SHOW_SKILL_EFFECT;
			activateSkillIndex = slotNum;
			isSkillEffectAnimationPlayed = false;
			#endregion skill process
		}
	}

	// 전투 패널 끄기 혹은 전투 종료 되면 패시브 스킬 리무브 처리
	protected void ResetSkill(bool removePassive)
	{
		// Active skills are deactivated and their passives removed. Inactive ones lose their
		// passive and used mark only when removePassive is true. Only IngameManager also resets
		// the monster rage.
		for(int i = 0; i < combatSkills.Count; i++)
		{
			if(combatSkills[i].IsActive())
			{
				combatSkills[i].DeActivate();
				combatSkills[i].RemovePassive();
			}
			else
			{
				// 패시브 스킬 제거
				if(removePassive)
				{
					combatSkills[i].RemovePassive();
					
					skillButtons[i].GetComponent<SkillButtonScript>().UsedMarkOff();
				}
			}
		}

		if(this is IngameManager)
		{
			monsterRage.ResetAll();
		}
	}

	public void PauseSkillButton1Click()
	{
		ShowPauseSkillInfo(0);
	}
	
	public void PauseSkillButton2Click()
	{
		ShowPauseSkillInfo(1);
	}
	
	public void PauseSkillButton3Click()
	{
		ShowPauseSkillInfo(2);
	}
	
    /// <summary>
    /// 해당 순번 스킬 정보 팝업.
    /// </summary>
    /// <param name="skillIndex">Skill index.</param>
	public void ShowPauseSkillInfo(int skillIndex)
	{
		// Empty slots, whose icon is "noneSkill", open no popup.
		if(combatSkills[skillIndex].GetIconSpriteName() != "noneSkill")
		{
			ingamePanel.SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(combatSkills[skillIndex].combatSkill);
		}
	}
	
	public bool IsCombatPhase()
	{
		// 전투 진행 상태인지 확인.
		if(stageStatus == StageStatus.PHASE || stageStatus == StageStatus.PHASE_END_WAIT || stageStatus == StageStatus.PHASE_CHANGE)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsCameraFollowPhase()
	{
		// Like IsCombatPhase, plus loading, monster defeat, next enemy and tutorial.
		if (stageStatus == StageStatus.PHASE || 
			stageStatus == StageStatus.PHASE_END_WAIT || 
			stageStatus == StageStatus.PHASE_CHANGE || 
			stageStatus == StageStatus.LOADING ||
			stageStatus == StageStatus.DEFEAT_MONSTER ||
			stageStatus == StageStatus.NEXT_ENEMY ||
			stageStatus == StageStatus.TUTORIAL)
		{
			return true;
		}
		return false;
	}
	
	public PlayerCombatStat GetPlayerCombatStat()
	{
		return playerCombatStat;
	}
	
	public EnemyCombatStat GetEnemyCombatStat()
	{
		return enemyCombatStat;
	}

	public void SetButtonsEnable(bool val)
	{
		// Only the first three skill buttons are switched, through their colliders.
		for(int i = 0; i < 3; i++)
		{
			skillButtons[i].GetComponent<BoxCollider>().enabled = val;
		}
	}

	public void PlaySoundPlayerHit()
	{
		if(configSFX)
		{
			AudioSource.PlayClipAtPoint(this.HitSound[UnityEngine.Random.Range(0, HitSound.Count)], this.transform.position);
		}
	}
	
	// The tutorial is IngameManager's.
	public virtual void TutorialDamageToPlayer(int val)
	{
	}
	
	public virtual void TutorialDamageToEnemy(int val)
	{
	}

	public virtual void SetMaxComboToResult()
	{
		combatResult.SetMaxComboCount(comboCount);
	}

	
	#region skill

	protected void AddSkillByNum(CombatSkill skill, int slotNum)
	{
		// Several skill numbers share one skill class. A number not listed leaves the slot's
		// previous object in place, which is null on a slot fresh from StartCombat, and Init is
		// still called on it.
		switch(skill.skillNum)
		{
		case 1:
		case 36:
		case 37:
			combatSkills[slotNum] = new Missile();
			break;
		case 2:
		case 38:
		case 39:
			combatSkills[slotNum] = new Poison();
			break;
		case 3:
		case 40:
		case 41:
		case 60:
			combatSkills[slotNum] = new AttackPowerIncrease();
			break;
		case 4:
			combatSkills[slotNum] = new BloodBomb();
			break;
		case 5:
			combatSkills[slotNum] = new PadDelete();
			break;
		case 6:
		case 61:
			combatSkills[slotNum] = new TouchMaster();
			break;
		case 7:
			combatSkills[slotNum] = new SummonLightning();
			break;
		case 8:
			combatSkills[slotNum] = new ChainExplosionVertical();
			break;
		case 9:
			combatSkills[slotNum] = new ChainExplosionHorizon();
			break;
		case 10:
		case 62:
			combatSkills[slotNum] = new ChainExplosionCross();
			break;
		case 11:
		case 42:
		case 43:
			combatSkills[slotNum] = new FireBall();
			break;
		case 12:
		case 44:
		case 45:
		case 67:
			combatSkills[slotNum] = new IceBall();
			break;
		case 13:
			combatSkills[slotNum] = new PadLightning();
			break;
		case 14:
			combatSkills[slotNum] = new DecreaseDefenceTime();
			break;
		case 15:
		case 70:
			combatSkills[slotNum] = new Invincibility();
			break;
		case 16:
		case 46:
		case 47:
			combatSkills[slotNum] = new Exhaust();
			break;
		case 17:
			combatSkills[slotNum] = new CriticalBoost();
			break;
		case 18:
		case 48:
		case 49:
		case 66:
			combatSkills[slotNum] = new HPBoost();
			break;
		case 19:
		case 50:
		case 51:
		case 63:
			combatSkills[slotNum] = new AttackBoost();
			break;
		case 20:
			combatSkills[slotNum] = new TimeBoost();
			break;
		case 21:
		case 69:
			combatSkills[slotNum] = new TimeBreak();
			break;
		case 22:
			combatSkills[slotNum] = new CountBonus();
			break;
		case 23:
			combatSkills[slotNum] = new Berserker();
			break;
		case 24:
			combatSkills[slotNum] = new DecreaseSpecialPad();
			break;
		case 25:
			combatSkills[slotNum] = new TimeStop();
			break;
		case 26:
			combatSkills[slotNum] = new HPToSkillCount();
			break;
		case 28:
		case 68:
			combatSkills[slotNum] = new LongLifePad();
			break;
		case 29:
			combatSkills[slotNum] = new FastPad();
			break;
		case 30:
		case 52:
		case 53:
			combatSkills[slotNum] = new HPRegen();
			break;
		case 31:
			combatSkills[slotNum] = new HealCombination();
			break;
		case 32:
			combatSkills[slotNum] = new Revive();
			break;
		case 33:
		case 54:
		case 55:
			combatSkills[slotNum] = new BloodSucking();
			break;
		case 34:
		case 56:
		case 57:
		case 64:
			combatSkills[slotNum] = new Heal();
			break;
		case 35:
		case 58:
		case 59:
		case 65:
			combatSkills[slotNum] = new TrollTroll();
			break;
		}
		
		// Init links the new skill to this manager, its data and its slot index.
		combatSkills[slotNum].Init(this, skill, slotNum);
	}
	
	#endregion skill
	
	#region public interface
	
	public void SetPadDeleteOption(string opt)
	{
		foreach(Pad pad in this.padsList)
		{
			pad.DeleteOption = opt;
		}
	}
	
	public void SetSkillOption(string opt)
	{
		// At most four options; duplicates are allowed while room remains.
		if(this.skillOpt.Count < 4)
		{
			this.skillOpt.Add(opt);
		}
	}
	
	public void ReleaseSkillOption(string opt)
	{
		for(int i = 0; i < this.skillOpt.Count; i++)
		{
			if(this.skillOpt[i] == opt)
			{
				this.skillOpt.Remove(opt);
			}
		}
	}

	public void SetEnemySkillOption(string opt)
	{
		if(this.monsterSkillOpt.Count < 4)
		{
			this.monsterSkillOpt.Add(opt);
		}
	}
	
	public void ReleaseEnemySkillOption(string opt)
	{
		for(int i = 0; i < this.monsterSkillOpt.Count; i++)
		{
			if(this.monsterSkillOpt[i] == opt)
			{
				this.monsterSkillOpt.Remove(opt);
			}
		}
	}

	public void SkillNameEffectEnd()
	{
		this.skillNameEffect.SetActive(false);
	}
	
	/// <summary>
	/// Buff and debuff callbacks by slot. Player buffs and monster debuffs drive combatSkills[num];
	/// player debuffs and monster buffs drive monsterRage and ignore num.
	/// </summary>
	public void PlayerBuffEnd(int num)
	{
		combatSkills[num].DeActivate();
		combatSkills[num].RemovePassive();
	}
	
	public void PlayerBuffTic(int num)
	{
		combatSkills[num].DurationActivate();
	}
	
	public void PlayerDeBuffEnd(int num)
	{
		monsterRage.Reset();
	}
	
	public void PlayerDeBuffTic(int num)
	{
		for(int i = 0; i < monsterRage.rageSkill.Count; i++)
		{
			monsterRage.rageSkill[i].DurationActivate();
		}
	}
	
	public void MonsterBuffEnd(int num)
	{
		monsterRage.Reset();
	}
	
	public void MonsterBuffTic(int num)
	{
		for(int i = 0; i < monsterRage.rageSkill.Count; i++)
		{
			monsterRage.rageSkill[i].DurationActivate();
		}
	}
	
	public void MonsterDeBuffEnd(int num)
	{
		combatSkills[num].DeActivate();
		combatSkills[num].RemovePassive();
	}
	
	public void MonsterDeBuffTic(int num)
	{
		combatSkills[num].DurationActivate();
	}
	
	public void RageTweenEnd()
	{
		rageSprite.gameObject.SetActive(false);
	}

	public void BossTweenEnd()
	{
		bossSprite.gameObject.SetActive(false);
	}

	protected void ButtonUsedMark(string iconName)
	{
		for(int i = 0; i < skillButtons.Count; i++)
		{
			// Matched by icon sprite name, so every button showing that icon gets the used mark.
			if(skillButtons[i].GetComponent<SkillButtonScript>().icon.spriteName == iconName)
			{
				skillButtons[i].GetComponent<SkillButtonScript>().UsedMarkOn();
			}
		}
	}

	#endregion public interface

	public void CombatHelpPanelOn()
	{
		normalHelpPanel.SetActive(true);
		if (specialPadHelpPanel!=null)
			specialPadHelpPanel.gameObject.SetActive(false);
		helpButtons.SetActive(true);
	}
	
	protected void CombatHelpPanelOff()
	{
		// In IngameManager, closing help while the first-combat helper is open shows its third
		// step.
		if ((this is IngameManager) && firstCombatHelperPanel.activeSelf)
		{
			firstCombatHelperPanel.GetComponent<FirstCombatHelperPanel>().Steps[2].SetActive(true);
		}
		
		if(specialPadHelpPanel != null)
		{
			// The special pad panel is destroyed and unused assets unloaded. Unity's null check
			// then treats the destroyed panel as null, so SpecialPadHelpPanelOn loads a fresh one
			// from the "tutorial" bundle.
			specialPadHelpPanel.gameObject.SetActive(false);
			Destroy(specialPadHelpPanel.gameObject);
			Resources.UnloadUnusedAssets();
		}

		normalHelpPanel.SetActive(false);
		helpButtons.SetActive(false);
	}
	
	protected void SpecialPadHelpPanelOn()
	{
		normalHelpPanel.SetActive(false);

		if(specialPadHelpPanel == null)
		{
			specialPadHelpPanel = NGUITools.AddChild(helpButtons.transform.parent.gameObject, AssetBundleManager.getAssetBundle("tutorial",true).Load("SpecialPadHelpPanel", typeof(GameObject)) as GameObject).GetComponent<SpecialPadTutorial>();
			specialPadHelpPanel.gameObject.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
			specialPadHelpPanel.gameObject.transform.localPosition = new Vector3(0, -36.7f, -381f);
			// Closing the panel runs CombatHelpPanelOff, which destroys it.
			specialPadHelpPanel.closeAction = CombatHelpPanelOff;
		}
		
		if(!specialPadHelpPanel.gameObject.activeSelf)
		{
			specialPadHelpPanel.gameObject.SetActive(true);
		}
	}

	// 타임 보너스 하이라이트 끄기.
	public void TimeBonusHighlightEnd()
	{
		timeBonusHighlight.SetActive(false);
	}

	// 일시 정지 화면의 스킬 아이콘 초기화
	public void ResetPauseSkillicon()
	{
		for(int i = 0; i < pauseSkillIcon.Length; i++)
		{
			pauseSkillIcon[i].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = "noneSkill";
			pauseSkillIcon[i].transform.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
		}
	}

    /// <summary>
    /// 인덱스에 해당하는 패드 위치값.
    /// </summary>
    /// <returns>The pad position by index.</returns>
    /// <param name="index">Index.</param>
	public static Vector3 GetPadPositionByIndex(int index)
	{
		// Six pads per row, spaced 130 apart from (-325, 195). For example, index 7 is row 1, col
		// 1, at (-195, 65, -50).
		int row = index / 6;
		int col = index % 6;
		return new Vector3(-325f + 130 * col, +195f - 130 * row, -50);
	}
	
    /// <summary>
    /// 행, 열에 해당하는 패드 인덱스.
    /// </summary>
    /// <returns>The pad index by row col.</returns>
    /// <param name="row">Row.</param>
    /// <param name="col">Col.</param>
    public static int GetPadIndexByRowCol(int row, int col)
	{
		// Inverse of GetPadPositionByIndex; row 1, col 1 gives index 7.
		return row * 6 + col;
	}
	
	// 패드를 잘못 터치한 경우 처리
	public void MissTouched(int index, float x, float y)
	{
		bool guardCheck = true;

		for(int i = 0; i < skillOpt.Count; i++)
		{
			// With SummonLightning or PadLightning active, a miss shows nothing and costs nothing.
			if(skillOpt[i] == "SummonLightning" || skillOpt[i] == "PadLightning")
			{
				guardCheck = false;
			}
		}
		if(guardCheck)
		{

			Vector3 convertedPoint= camera2D.ScreenToWorldPoint(new Vector3(x, y, 0));
			padEffectManager.ShowTouchPoint(convertedPoint.x, convertedPoint.y);
			
			bool padMasterCheck = true;
			
			// An Invincibility option or a Shield item shows a guard instead, with no penalty.
			foreach(string opt in skillOpt)
			{
				if(opt == "Invincibility")
				{
					padMasterCheck = false;
					padEffectManager.ShowGuard(convertedPoint.x, convertedPoint.y);
					break;
				}
			}
			foreach(string opt in itemOpt)
			{
				if(opt == "Shield")
				{
					padMasterCheck = false;
					padEffectManager.ShowGuard(convertedPoint.x, convertedPoint.y);
					break;
				}
			}
			
			if(padMasterCheck)
			{
				// A real miss shows the bad mark, plays the miss sound of the pad at index,
				// vibrates if enabled, and records the miss in the combat pattern and the result.
				padEffectManager.ShowBad(convertedPoint.x, convertedPoint.y);
				warningSprite.Warning();

				if(configSFX)
				{
					AudioSource.PlayClipAtPoint(this.padsList[index].audioClipMissTouch, this.transform.position, 1f);
				}
				if (configVibrate)
				{
					Handheld.Vibrate();
				}
				
				combatStat.GetCombat().MissTouch(false);
                combatResult.AddFailCount();

			}
		}
	}

	public bool TouchMasterActivate(int index)
	{
		if(configSFX)
		{
			for(int i = 0; i < combatSkills.Count; i++)
			{
				if(combatSkills[i].GetIconSpriteName() == "skill_icon_06" || combatSkills[i].GetIconSpriteName() == "skill_icon_37")
				{
					if(configSFX)
					{
						AudioSource.PlayClipAtPoint(combatSkills[i].skillSound, this.transform.position);
					}
				}
			}
		}
		
		padEffectManager.ShowTouchMaster(GetPadPositionByIndex(index));

        //기준중심 패드 에서 주변 패드까지 거리 계산
        List<int> destroyedPadList = new List<int>();
		foreach(Pad pad in padsList)
		{
			// The centre is the pad's live screen position, or its home position when not live.
			// With pads 2 radii apart, 3 radii takes the adjacent and diagonal pads (about 2.83
			// radii) but not those two steps away (4 radii): a 3×3 block.
			if(Vector3.Distance(padsList[index].IsLive() ? padsList[index].screenPos : padsList[index].GetOriginScreenPosition(), pad.screenPos) < padRadius * 3.0f && pad.live)
			{
				// In the area, slice pads are deleted and every other live pad counts as clicked.
				if(pad.padType == PadType.SLICE)
				{
					pad.DeletePadByType();
				}
				else
				{
					pad.ProcessClick();
				}
				destroyedPadList.Add(pad.mIndex);
			}
		}

        //주변에 처리된 패드가 없다면, 잘못 터치한 것으로 처리.
        if (destroyedPadList.Count < 1)
        {
            MissTouched(index, currentTouch.currentPos.x, currentTouch.currentPos.y);
            return false;
        }
        return true;
	}

	public bool CheckPossiblePadSpwanPosition(Vector3 spwanPos)
	{
		bool result = true;

		for(int i = 0; i < padsList.Count; i++)
		{
			// A spawn point closer than 2 radii (one pad spacing) to any pad's screen position is
			// rejected.
			if(Vector3.Distance(padsList[i].screenPos, spwanPos) < 2 * padRadius)
			{
				return false;
			}
		}

		return result;
	}

    /// <summary>
    /// 주변에 살아있는 슬라이스 패드가 존재 하는지 판단.
    /// </summary>
    /// <returns><c>true</c> if this instance is exist out direction slice pad the specified index; otherwise, <c>false</c>.</returns>
    /// <param name="index">Index.</param>
	private bool ExistOutDirectionSlicePad(int index)
	{
		List<int> candidateSlicePad = new List<int>();

		for (int i = 0; i < padsList.Count; ++i)
		{
			// Looks for any other live slice pad within 3 radii; TouchProcess then leaves a press
			// on a nearby tap pad to the release.
			if (i != index && padsList[i].IsLive() && padsList[i].padType == PadType.SLICE && Vector3.Distance(padsList[i].screenPos, padsList[index].screenPos) < padRadius * 3.0f)
				candidateSlicePad.Add(i);
		}
		if (candidateSlicePad.Count < 1)
			return false;

		return true;
	}
}
