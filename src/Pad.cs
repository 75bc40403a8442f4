/*
 * Runs one touch target in a grid of pad slots through its spawn, countdown, touch and clear
 * cycle. Selected resets the pad with Init, works out its forecast and appear times and its type
 * from the passed id and the active skills, then sets IMPOSSIBLE_TOUCH_DELAY. From then on Update
 * dispatches on status every frame: the pad becomes touchable once forecastTime has elapsed, and
 * times out when currentAppearTime drops below zero. Touches come in through ClearTouched, Sliced
 * or MissTouched. A clear runs through DeletePadByType, which may also hit neighbouring pads, and
 * then DeletePadSingle, which reports to combatManager and the statistics and ends in Init. Shared
 * state lives on ingameManager (skillOpt, combatSkills, padsList, the slot's monster missile), and
 * Start must run before Init because Init uses the child effect objects that Start creates.
 */
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// There is one instance per slot, and instances reach each other through ingameManager.padsList.
/// Area clears, amoeba spawns and collision tests act directly on other instances, so a change to
/// one pad's clear path also runs on its neighbours.
/// </summary>
public class Pad : MonoBehaviour {

    /// <summary>
    /// Slot index of this pad, used for padsList, monsterMissileList and every padEffectManager
    /// call. The self-skip checks in DeletePadByType and PadMoveUpdate compare it with padsList
    /// indices, so it has to equal this pad's position in padsList.
    /// </summary>
    public int mIndex;

    public CombatPlayManager ingameManager;

    public ICombat combatManager {
        get; set;
    }



    /// <summary>
    /// Set to true near the end of Selected's setup and back to false by Init. Area clears, amoeba
    /// spawning, collision tests and ChangeSpecialToNomal ignore pads where it is false.
    /// </summary>
    public bool live;

    Transform originTransform;
    /// <summary>
    /// World position captured once in Start, before Init parks the pad at the origin or Selected
    /// places it. GetOriginScreenPosition projects this stored value rather than the current
    /// position.
    /// </summary>
    Vector3 originWorldPos;
    /// <summary>
    /// Local position of the animator at Start. Init restores it because an amoeba piece slides its
    /// animator from the core toward the pad during the intro.
    /// </summary>
    Vector3 originAnimatorPosition;
    /// <summary>
    /// Position on the 2D camera's screen with z forced to 0. Only Start and UpdatePadScreenPos set
    /// it, and PadMoveUpdate compares these stored values between pads to detect collisions.
    /// </summary>
    public Vector3 screenPos;

    /// <summary>
    /// Used as the speed cap in PadMoveUpdate. movingDir has unit length there, so a moving pad
    /// travels at most 0.8 world units per second.
    /// </summary>
    readonly float PAD_MOVE_TIME_ONE_CELL = 0.8f;

    /// <summary>
    /// Countdown for the PAD_TYPE_CHANGE state. Init sets it back to CHANGE_PAD_TIME; nothing else
    /// refills it.
    /// </summary>
    float typeChangeTime;

    const float CHANGE_PAD_TIME = 0.25f;
    /// <summary>
    /// Multiplier on the type-change countdown. At 1 the change lasts CHANGE_PAD_TIME seconds of
    /// real time.
    /// </summary>
    float changeSpeed = 1f;
    GameObject padBackAnimator;
    GameObject padBackSkillAnimator;

    public AmoebaIcon amoebaIcon;
    /// <summary>
    /// Number of pieces an AMOEBA_CORE spawns into free slots when it is cleared without
    /// forceDelete.
    /// </summary>
    public int amoebaCount;
    /// <summary>
    /// Starting point of an amoeba piece's slide, set by the core through SetAmoebaCorePosition
    /// right after the piece is spawned.
    /// </summary>
    Vector3 amoebaCorePos;

    /// <summary>
    /// The ring scales linearly between these sizes: 200 when the pad becomes touchable and 75 at
    /// timeout.
    /// </summary>
    const float PREPARE_START_SPRITE_SIZE = 200f;
    const float PREPARE_END_SPRITE_SIZE = 75f;
    public UISprite prepareStartSprite;
    public UISprite prepareEndSprite;
    public UILabel multiTouchCountLabel;

    public PadType padType;
    public Phase phaseType;
    /// <summary>
    /// Length of the untouchable intro in seconds. Selected keeps it within 0.1 to 1.
    /// </summary>
    public float forecastTime { get; set; }
    /// <summary>
    /// Whole lifetime budget: the intro plus the touchable window. Skill bonuses,
    /// ChangePadToLongLife and AddTime can extend it.
    /// </summary>
    public float appearTime { get; set; }

    /// <summary>
    /// Remaining lifetime, counted down from appearTime. The pad becomes touchable once this has
    /// fallen by forecastTime, and it times out when the value drops below zero.
    /// </summary>
    public float currentAppearTime;
    /// <summary>
    /// Cool time taken from the phase data in Selected and counted down by ProcessCool.
    /// </summary>
    float currentCoolTime;
    public float coolTime { get; set; }
    /// <summary>
    /// Selects the Update handler. NONE freezes the pad, because no handler runs for it.
    /// </summary>
    public PadStatus status;
    /// <summary>
    /// Taps left on a MULTI_TOUCH pad. Selected sets it to at least 2, and ProcessClick or an area
    /// clear lowers it by one per hit.
    /// </summary>
    public int multiTouchCount;
    /// <summary>
    /// Arrow direction of a SLICE pad. It drives RotateTargetSprite and is set to NONE by Init.
    /// </summary>
    public Nullable<Direction> direction { get; set; }
    /// <summary>
    /// Sum of time bonuses granted by ChangePadToLongLife for the current spawn. Init zeroes it so
    /// bonuses from an earlier spawn are not added again.
    /// </summary>
    float addTime;

    /// <summary>
    /// Status to go back to after a pause (ChangePadStatusToNone) or a type change
    /// (ChangeSpecialToNomal).
    /// </summary>
    PadStatus beforePadStatus;

    /// <summary>
    /// Set by Selected, but only kept for offence pads. It switches the break clip to CritBreak,
    /// changes the clear sound and is passed on to combatManager.
    /// </summary>
    bool isCritical;

    Vector3 startPosition;
    Vector3 endPosition;

    bool isPress;
    public tk2dSpriteAnimator padAnimator;

    /// <summary>
    /// Intro, loop and break clip names. FindPadClipName picks them from type and phase, and
    /// DeletePadSingle can override the break clip.
    /// </summary>
    string playClipNamePtr;
    string playClipNameLoop;
    string playClipNameBreak;
    /// <summary>
    /// Clear pattern that ResetDeleteOption picks from the active skills: SINGLE, VERTICAL,
    /// HORIZON, CROSS, CROSS_R or PAD_LIGHTNING. DeletePadByType, ProcessClick and DeletePadSingle
    /// branch on this string.
    /// </summary>
    public string DeleteOption;


    ParticleSystem movingPadEffect;

    public List<AudioClip> audioClipAttack = new List<AudioClip>();
    public List<AudioClip> audioClipDefence = new List<AudioClip>();
    public List<AudioClip> audioClipSlice = new List<AudioClip>();
    public AudioClip audioClipCritical;
    public AudioClip audioClipMissTouch;
    AudioClip defenceSpawnSound;
    AudioClip offenceSpawnSound;
    /// <summary>
    /// DeletePadSingle sets the attack and defence indices from the combo count. sliceAudioIndex is
    /// read there as it stands.
    /// </summary>
    public int attackAudioIndex;
    public int defenceAudioIndex;
    public int sliceAudioIndex;


    /// <summary>
    /// Seconds the pad spent touchable, reported through AddClearPadTime when it is cleared. Init
    /// resets it.
    /// </summary>
    float clearTime;
    float clickWaitTime;
    /// <summary>
    /// Flip timer for counter pads, refilled to 0.4 s after each switch between COUNTER_DEFENCE and
    /// COUNTER_OFFENCE.
    /// </summary>
    float testChangeTime;

    /// <summary>
    /// Interval in seconds between the look swaps done by ChangeRandom.
    /// </summary>
    readonly float RANDOM_CHANGE_TIME = 0.2f;

    // Use this for initialization
    void Start () {
        // Builds the pad's helper objects and caches positions and cameras. Init and Selected use
        // all of these, so Start has to run before the first Init.
        status = PadStatus.NONE;
        // The critical glow is created as a child of the animator, scaled to 1.2 and shifted 0.1
        // on z from the pad so it draws at a different depth. It stays hidden until a critical
        // offence pad or ChangePadToCritcal shows it.
        padBackAnimator = NGUITools.AddChild(padAnimator.gameObject, (GameObject)UnityEngine.Resources.Load("Ingame/Prefab/PadBackAnimator", typeof(GameObject)));
        padBackAnimator.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        padBackAnimator.transform.position = gameObject.transform.position;
        padBackAnimator.transform.Translate(new Vector3(0f, 0f, 0.1f));
        padBackAnimator.SetActive(false);

        // Second glow, set up the same way. ChangePadToLongLife shows it when a lifetime bonus
        // skill or item is present.
        padBackSkillAnimator = NGUITools.AddChild(padAnimator.gameObject, (GameObject)UnityEngine.Resources.Load("Ingame/Prefab/PadBackSkillAnimator", typeof(GameObject)));
        padBackSkillAnimator.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        padBackSkillAnimator.transform.position = gameObject.transform.position;
        padBackSkillAnimator.transform.Translate(new Vector3(0f, 0f, 0.1f));
        padBackSkillAnimator.SetActive(false);

        // Particle effect for MOVING pads. Selected turns it on for that type, and Init and
        // ChangeSpecialToNomal turn it off.
        GameObject gMovingPad = NGUITools.AddChild(padAnimator.gameObject, (GameObject)UnityEngine.Resources.Load("Ingame/Prefab/MovingPadEffect", typeof(GameObject)));
        movingPadEffect = gMovingPad.GetComponent<ParticleSystem>();
        movingPadEffect.gameObject.transform.position = gameObject.transform.position;
        movingPadEffect.gameObject.SetActive(false);

        defenceSpawnSound = (AudioClip)UnityEngine.Resources.Load("Sound/CombatSE/PadSE/se_pad_respawn3");
        offenceSpawnSound = (AudioClip)UnityEngine.Resources.Load("Sound/CombatSE/PadSE/se_pad_respawn5");


        originTransform = gameObject.transform;

        // Recorded before any Init, so these hold the scene's starting positions, not the origin
        // where Init parks idle pads.
        originWorldPos = originTransform.position;
        originAnimatorPosition = padAnimator.transform.localPosition;

        // FindWithTag returns null when no object carries the tag, so both tagged cameras must
        // exist when Start runs.
        camera2D = GameObject.FindWithTag("2DCamera").GetComponent<Camera>();
        camera3D = GameObject.FindWithTag("3DCamera").GetComponent<Camera>();

        screenPos = camera2D.WorldToScreenPoint(transform.position);
        screenPos.z = 0f;
	}

	/// <summary>
	/// Per-frame state machine with one handler per active status. The countdown, movement and
	/// timeout all live in those handlers, so they stop whenever status is NONE.
	/// </summary>
	void Update () {
        switch (status)
        {
            case PadStatus.IMPOSSIBLE_TOUCH_DELAY:
                    ProcessImpossibleTouchDelay();
                break;
            case PadStatus.POSSIBLE_TOUCH_DELAY:
                    ProcessPossibleTouchDelay();
                break;
            case PadStatus.COOL:
                ProcessCool();
                break;
            case PadStatus.NONE:

                break;
            case PadStatus.PAD_TYPE_CHANGE:
                ProcessPadTypeChange();
                break;
        }

        // Counted down here while positive; it stops just below zero.
        if (clickWaitTime > 0f)
        {
            clickWaitTime -= Time.deltaTime;
        }
	}

    /// <summary>
    /// Refreshes screenPos after the pad has moved. PadMoveUpdate reads the stored value, so a pad
    /// that moves without this call is tested for collisions at its old screen position.
    /// </summary>
    public void UpdatePadScreenPos()
    {
        screenPos = camera2D.WorldToScreenPoint(transform.position);
        screenPos.z = 0f;
    }

    /// <summary>
    /// Returns the pad to an idle, hidden slot: not live, status NONE, type NORMAL, timers and
    /// counters reset, overlays hidden, the ring back at full size and yellow, and the slot's
    /// monster missile reset. Selected calls it first, and clears and timeouts call it last, so
    /// anything a spawn adds has to be undone here.
    /// </summary>
    public void Init()
    {
        // Idle pads are parked at the parent's origin until Selected places them.
        gameObject.transform.position = Vector3.zero;

        live = false;

        padAnimator.gameObject.SetActive(false);
        gameObject.transform.localScale = originTransform.localScale;

        prepareStartSprite.transform.localScale = new Vector3(PREPARE_START_SPRITE_SIZE, PREPARE_START_SPRITE_SIZE, 1f);
        prepareStartSprite.transform.rotation = originTransform.rotation;
        prepareStartSprite.gameObject.SetActive(false);
        prepareEndSprite.gameObject.SetActive(false);
        multiTouchCountLabel.gameObject.SetActive(false);

        padAnimator.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);

        // The start ring becomes opaque yellow (red 1, green 1, blue 0). ProcessPossibleTouchDelay
        // then lowers green with the remaining-time ratio, which shifts the ring toward red. The
        // end ring starts fully transparent.
        Color sColor = prepareStartSprite.color;
        sColor.r = 1f;
        sColor.g = 1f;
        sColor.b = 0f;
        sColor.a = 1f;
        prepareStartSprite.color = sColor;
        sColor = prepareEndSprite.color;
        sColor.r = 1f;
        sColor.g = 1f;
        sColor.b = 0f;
        sColor.a = 0f;
        prepareEndSprite.color = sColor;

        padBackAnimator.SetActive(false);
        padBackSkillAnimator.SetActive(false);

        padAnimator.transform.localPosition = originAnimatorPosition;

        amoebaIcon.ResetIcon();
        amoebaCount = 0;

        addTime = 0f;

        // Refilled here so that a type change in the new spawn runs its full length.
        typeChangeTime = CHANGE_PAD_TIME;

        clearTime = 0f;

        // First counter flip comes 0.4 s after the pad becomes touchable and the countdown is
        // running.
        testChangeTime = 0.4f;

        padType = PadType.NORMAL;
        status = PadStatus.NONE;
        direction = Direction.NONE;

        randomChangeTime = 0f;
        // The missile slot may be empty, so it is only reset when present.
        if (ingameManager.monsterMoveManager.monsterMissileList[mIndex] != null)
        {
            ingameManager.monsterMoveManager.monsterMissileList[mIndex].GetComponent<MonsterMissile>().Reset();
        }

        movingPadEffect.gameObject.SetActive(false);

        // Runs last, so each spawn picks up the delete pattern of the skills active at that
        // moment.
        ResetDeleteOption();
    }

    /// <summary>
    /// Spawns the pad at genPos in a fixed order: Init, then times, then type, criticality,
    /// lifetime bonuses, clip names and sounds, and finally IMPOSSIBLE_TOUCH_DELAY. An amoeba core
    /// also calls it to place pieces, and a RANDOM pad calls it on itself while live; both work
    /// because Init resets everything first.
    /// </summary>
    public void Selected(Vector3 genPos, bool isCritical, int specialPadId, Phase phase, float forecastTime, float appeartime)
    {
        Init();

        gameObject.transform.localPosition = genPos;

        // A passed forecast below 0.1, or 1 and above, is replaced by the phase data's
        // padForecastTime, and the result is then clamped to 0.1..1. Example: a passed 1.5 with
        // padForecastTime 1.4 ends at 1, with 0.05 it ends at 0.1, and a passed 0.4 is kept.
        if (forecastTime < 0.1f || forecastTime >= 1f)
        {
            this.forecastTime = (float)combatManager.GetMonsterPhaseData().padForecastTime;
        }
        else
        {
            this.forecastTime = forecastTime;
        }

        if (this.forecastTime > 1f)
        {
            this.forecastTime = 1f;
        }

        if (this.forecastTime < 0.1f)
        {
            this.forecastTime = 0.1f;
        }

        // When the span left after the forecast is under 0.5, appearTime is set to forecast
        // plus 0.5. Otherwise the passed value is kept.
        appearTime = appeartime - this.forecastTime < 0.5f ? this.forecastTime + 0.5f : appeartime;

        // The first IceBall entry adds the buffEffectStat of each active skill_icon_12 and
        // skill_icon_43 combat skill to appearTime. Example: 2.0 plus a stat of 0.5 gives 2.5.
        // Further IceBall entries are ignored because of the break.
        for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
        {
            if (ingameManager.skillOpt[i] == "IceBall")
            {
                for (int j = 0; j < ingameManager.combatSkills.Count; ++j)
                {
                    if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_12")
                    {
                        if (ingameManager.combatSkills[j].IsActive() && ingameManager.combatSkills[j].IsActive())
                        {
                            appearTime += (float)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
                        }
                    }
                    if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_43")
                    {
                        if (ingameManager.combatSkills[j].IsActive() && ingameManager.combatSkills[j].IsActive())
                        {
                            appearTime += (float)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
                        }
                    }
                }
                break;
            }
        }
        
        // The countdown starts from the full lifetime, including the IceBall bonus.
        currentAppearTime = appearTime;
        currentCoolTime = (float)combatManager.GetMonsterPhaseData().padCoolTime;

        int specialPadIdUsingStat = specialPadId;
        bool isWideSpecialPad = false;
        // Each MonsterSpecialPadAttack entry rolls once. A roll below the rage skill's
        // buffEffectStat replaces the requested id: with requireComboCount when dividePadMinCount
        // is 0, otherwise with 1 or 2, since the int upper bound of Range is exclusive. A later
        // successful roll overwrites an earlier one.
        for (int i = 0; i < ingameManager.monsterSkillOpt.Count; ++i)
        {
            if (ingameManager.monsterSkillOpt[i] == "MonsterSpecialPadAttack")
            {
                float value = UnityEngine.Random.Range(0f, 1f);
                if (value < ingameManager.monsterRage.rageSkill[0].combatSkill.buffEffectStat)
                {
                    specialPadIdUsingStat = combatManager.GetMonsterPhaseData().dividePadMinCount == 0 ? ingameManager.monsterRage.rageSkill[0].combatSkill.requireComboCount : UnityEngine.Random.Range(1, 3);
                    isWideSpecialPad = true;
                }
            }
        }

        phaseType = phase;

        // Id 0 means NORMAL. Any other id is cast straight to PadType, so ids passed by callers
        // have to match the enum's values.
        if (specialPadIdUsingStat == 0)
        {
            padType = PadType.NORMAL;
        }
        else
        {
            padType = (PadType)specialPadIdUsingStat;
        }

        switch (padType)
        {
            case PadType.MULTI_TOUCH:
                // A multi-touch pad needs at least two taps; a smaller count from combatManager is
                // raised to 2.
                multiTouchCount = combatManager.GetMultiTouchCount();
                if (multiTouchCount < 2) 
                {
                    multiTouchCount = 2;
                }

                this.multiTouchCountLabel.text = multiTouchCount.ToString();

                multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Reset();
                multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Play(true);

                multiTouchCountLabel.gameObject.SetActive(true);
                break;
            case PadType.SLICE:
                // The direction is chosen here, before FindPadClipName, because FindPadClipName
                // calls RotateTargetSprite for slice pads and needs it.
                direction = FindDirection();
                break;
            case PadType.AMOEBA_CORE:
                padType = PadType.AMOEBA_CORE;
                // A core from the monster attack spawns 2 pieces when ThemeNum is below 4,
                // otherwise 2 or 3 at random. Any other core takes its count from combatManager.
                amoebaCount = isWideSpecialPad? ingameManager.ingamePanel.stageParam.ThemeNum < 4 ? 2 : UnityEngine.Random.Range(2, 4) : combatManager.GetAmoebaPieceCount();
                amoebaIcon.SetIcon(amoebaCount, phaseType);
                
                break;
            case PadType.AMOEBA_PIECE:
                amoebaIcon.SetIcon(1, phaseType);
                break;

            case PadType.COUNTER_DEFENCE:
                break;
            case PadType.MOVING:
                // Random heading with each axis drawn from -1..1, normalised to unit length so the
                // speed cap in PadMoveUpdate sets the speed.
                Vector3 random3Dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f);
                movingDir = Vector3.Normalize(random3Dir);
                movingPadEffect.gameObject.SetActive(true);
                break;
            case PadType.LONG_TOUCH:
                break;
            case PadType.RANDOM:
                break;
            default:

                break;
        }

        this.isCritical = isCritical;

        // Berserker makes every offence pad critical and flashes its buff icon, whatever critical
        // flag was passed in.
        for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
        {
            if (ingameManager.skillOpt[i] == "Berserker")
            {
                if (phase == Phase.OFFENCE)
                {
                    this.isCritical = true;
                    ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_23");
                }
            }
        }

        // Criticality only survives in the offence phase: there it shows the glow, while a defence
        // pad loses the flag and hides the glow.
        if (this.isCritical == true)
        {
            if (phase == Phase.OFFENCE)
            {
                for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
                {
                    if (ingameManager.skillOpt[i] == "CriticalBoost")
                    {
                        ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_17");
                    }
                }

                padBackAnimator.SetActive(true);
            }
            else
            {
                padBackAnimator.SetActive(false);
                this.isCritical = false;
            }
        }

        live = true;

        // Runs after appearTime and currentAppearTime are final and after Init has zeroed addTime,
        // so the bonus is added exactly once on top of them.
        ChangePadToLongLife();

        // Runs after padType and isCritical are final, because a critical pad swaps its break clip
        // for CritBreak.
        FindPadClipName(padType, phase);
        padAnimator.gameObject.SetActive(true);
        padAnimator.PlayFromFrame(playClipNamePtr, 0);

        // In defence a monster missile is fired at this slot with the pad's full lifetime.
        if (phaseType == Phase.DEFENCE)
        {
            ingameManager.monsterMoveManager.Fire(this, appearTime);
        }

        if (ingameManager.configSFX)
        {
            if (phase == Phase.DEFENCE)
            {
                // Defence spawn sound plays at volume 0.1; offence uses the default volume.
                AudioSource.PlayClipAtPoint(defenceSpawnSound, ingameManager.transform.position, 0.1f);
            }
            else
            {
                AudioSource.PlayClipAtPoint(offenceSpawnSound, ingameManager.transform.position);
            }
        }

        // The same counter is raised again when the pad is cleared in DeletePadSingle.
        if (padType != PadType.NORMAL)
        {
            ingameManager.phaseChangeSoundEffect.specialPadClear++;
        }

        // Set last so Update starts the intro only after all setup is done.
        status = PadStatus.IMPOSSIBLE_TOUCH_DELAY;
    }

    /// <summary>
    /// Intro phase. It counts the lifetime down at the current time scale, moves moving pads and
    /// slides amoeba pieces from their core, and switches to the touchable state once forecastTime
    /// has elapsed.
    /// </summary>
    void ProcessImpossibleTouchDelay()
    {
        // Shows the animator again and restarts the intro clip if the animator was hidden.
        if (!padAnimator.gameObject.activeSelf)
        {
            padAnimator.gameObject.SetActive(true);
            if (!padAnimator.IsPlaying(playClipNamePtr))
            {
                padAnimator.PlayFromFrame(playClipNamePtr, 0);
            }
        }

        if (padType == PadType.MOVING)
        {
            PadMoveUpdate();
        }

        // Elapsed intro time is appearTime minus currentAppearTime. Example: with appearTime 2 and
        // forecastTime 0.5, the pad turns touchable once currentAppearTime reaches 1.5 or less.
        if (appearTime - currentAppearTime >= forecastTime)
        {
            if (padType != PadType.NORMAL)
            {
                // With DecreaseSpecialPad, a special pad is converted to normal instead of
                // becoming touchable directly. ChangeSpecialToNomal sends it through
                // PAD_TYPE_CHANGE, which then returns to POSSIBLE_TOUCH_DELAY, and isDecPad stops
                // the status set by that call from being overwritten here.
                bool isDecPad = false;
                for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
                {
                    if (ingameManager.skillOpt[i] == "DecreaseSpecialPad")
                    {
                        isDecPad = true;
                        beforePadStatus = PadStatus.POSSIBLE_TOUCH_DELAY;
                        ChangeSpecialToNomal();
                    }
                }
                if (isDecPad == false)
                    status = PadStatus.POSSIBLE_TOUCH_DELAY;
            }
            else
            {
                status = PadStatus.POSSIBLE_TOUCH_DELAY;
            }
        }
        else
        {
            if (padType == PadType.AMOEBA_PIECE)
            {
                // The blend factor is this frame's time over the intro time still left, so it
                // climbs toward 1 as the intro ends. Example: 0.3 s left and a 0.016 s frame give
                // about 0.053. The animator is placed relative to the fixed core position each
                // frame, not moved from where it was.
                padAnimator.transform.position = Vector3.Slerp(amoebaCorePos, gameObject.transform.position, Time.deltaTime / (forecastTime - (appearTime - currentAppearTime)));
            }
            // Intro frame rate scales inversely with the forecast: 0.5 s gives 60 fps and 1 s
            // gives 30 fps.
            padAnimator.ClipFps = 30f / forecastTime;
            // Time scale for this frame's countdown: 1 is real time, above 1 shortens the pad's
            // life and below 1 lengthens it. Example: a TimeBoost stat of 1.3 gives 0.7, so one
            // real second removes 0.7 s. Only the first TimeBoost or TimeBreak entry in skillOpt
            // applies, because both branches leave the loop.
            float addTimeScaleValue = 1f;
            for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
            {
                if (ingameManager.skillOpt[i] == "TimeBoost")
                {
                    for (int j = 0; j < ingameManager.combatSkills.Count; ++j)
                    {
                        if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_20")
                        {
                            addTimeScaleValue = 2f - (float)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
                            break;
                        }
                    }

                    break;
                }
                else if (ingameManager.skillOpt[i] == "TimeBreak")
                {
                    for (int j = 0; j < ingameManager.combatSkills.Count; ++j)
                    {
                        if ((ingameManager.combatSkills[j].IsActive()
                            && ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_21"
                            || ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_45"))
                        {
                            // In a raid, skill_icon_45 scales time by its dotDamageMultiply
                            // instead of its buffEffectStat.
                            if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_45" && ingameManager is RaidCombatManager)
                            {
                                addTimeScaleValue = 2f - (float)ingameManager.combatSkills[j].combatSkill.dotDamageMultiply;
                            }
                            else
                            {
                                addTimeScaleValue = 2f - (float)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
                            }
                            break;
                        }
                    }
                    break;
                }
            }

            currentAppearTime -= Time.deltaTime * addTimeScaleValue;
        }
    }

    /// <summary>
    /// Touchable phase. The pad times out when currentAppearTime is below zero. Otherwise it loops
    /// its clip, flips counter pads, moves moving pads, animates the shrinking ring and adds to
    /// clearTime.
    /// </summary>
    void ProcessPossibleTouchDelay()
    {
        if (!padAnimator.gameObject.activeSelf)
        {
            padAnimator.gameObject.SetActive(true);
            if (!padAnimator.IsPlaying(playClipNameLoop))
            {
                padAnimator.PlayFromFrame(playClipNameLoop, 0);
            }
        }

        // Length of the touchable window. The ratio currentAppearTime / tempApTime runs from 1
        // when the pad becomes touchable down to 0 at timeout. Example: appearTime 2 and
        // forecastTime 0.5 give a 1.5 s window, and at currentAppearTime 0.75 the ratio is 0.5.
        float tempApTime = appearTime - forecastTime;
        if (currentAppearTime < 0f)
        {
            // Invincibility in skillOpt, or a Shield item during defence, turns the timeout into a
            // guard effect with no miss effect and no DelayTimeout call. The pad is still counted
            // and reset either way.
            bool isOn = true;
            foreach (var str in ingameManager.skillOpt)
            {
                if (str == "Invincibility")
                {
                    isOn = false;
                    ingameManager.padEffectManager.ShowGuard(transform.position.x, transform.position.y);
                    break;
                }
            }

            foreach (var str in ingameManager.itemOpt)
            {
                if (str == "Shield" && phaseType == Phase.DEFENCE)
                {
                    isOn = false;
                    ingameManager.padEffectManager.ShowGuard(transform.position.x, transform.position.y);
                    break;
                }
            }

            if (isOn)
            {
                ingameManager.padEffectManager.ShowMiss(mIndex);
                combatManager.DelayTimeout(mIndex, isCritical);
            }


            // Every timeout is counted in the all-pads total, guarded or not.
            ingameManager.combatResult.AddAllPadCount();
            if (phaseType == Phase.DEFENCE)
            {
                ingameManager.padEffectManager.ShowTimeOutEssence(mIndex);
            }
            live = false;
            Init();
        }
        else
        {

            // COUNTER_OFFENCE keeps the FireWindLoop clip in either phase, which is the clip the
            // flip check below tests for.
            padAnimator.Play(padType == PadType.COUNTER_OFFENCE ? "FireWindLoop" : playClipNameLoop);

            prepareStartSprite.gameObject.SetActive(true);
            // RANDOM pads show only the shrinking start ring, not the end ring.
            prepareEndSprite.gameObject.SetActive(padType == PadType.RANDOM ? false : true);
            // timeStop freezes the countdown, movement, counter flips and ring animation, but
            // clearTime and the PadLightning check below still run.
            if (!ingameManager.timeStop)
            {
                // Counter pads switch every 0.4 s between COUNTER_DEFENCE with the blue loop and
                // COUNTER_OFFENCE with the fire loop, chosen by which clip is playing. The type at
                // the moment of the tap decides whether DeletePadSingle scores the clear as a
                // counter.
                if (padType == PadType.COUNTER_DEFENCE || padType == PadType.COUNTER_OFFENCE)
                {
                    testChangeTime -= Time.deltaTime;
                    if (testChangeTime < 0f)
                    {
                        if (padAnimator.IsPlaying("FireWindLoop"))
                        {
                            padAnimator.PlayFromFrame("BlueShieldLoop", 0);
                            padType = PadType.COUNTER_DEFENCE;
                        }
                        else
                        {
                            padAnimator.PlayFromFrame("FireWindLoop", 0);
                            padType = PadType.COUNTER_OFFENCE;
                        }

                        testChangeTime = 0.4f;

                    }
                }

                // An amoeba piece can only be converted by DecreaseSpecialPad here, since it
                // reaches the touchable state without that check. After conversion its type is
                // NORMAL, so the check does not fire again.
                if (padType == PadType.AMOEBA_PIECE)
                {
                    for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
                    {
                        if (ingameManager.skillOpt[i] == "DecreaseSpecialPad")
                        {

                            beforePadStatus = PadStatus.POSSIBLE_TOUCH_DELAY;
                            ChangeSpecialToNomal();
                        }
                    }
                }

                if (padType == PadType.MOVING)
                {
                    PadMoveUpdate();
                }

                if (padType == PadType.RANDOM)
                {

                }

                // The scale is 125 times the ratio plus 75: ratio 1 gives 200, 0.5 gives 137.5 and
                // 0 gives 75. The rotation makes one full turn over the window.
                prepareStartSprite.transform.localScale = new Vector3((PREPARE_START_SPRITE_SIZE - PREPARE_END_SPRITE_SIZE) * (currentAppearTime / tempApTime) + PREPARE_END_SPRITE_SIZE, (PREPARE_START_SPRITE_SIZE - PREPARE_END_SPRITE_SIZE) * (currentAppearTime / tempApTime) + PREPARE_END_SPRITE_SIZE, 1f);
                prepareStartSprite.transform.rotation = Quaternion.Euler(0f, 0f, 360f * (currentAppearTime / tempApTime));

                // Green follows the ratio, moving the ring from yellow toward red. Alpha is the
                // ratio plus 0.3, so the ring starts above full opacity and ends at 0.3 instead of
                // vanishing.
                UnityEngine.Color _col = prepareStartSprite.color;
                _col.g = currentAppearTime / tempApTime;
                _col.a = currentAppearTime / tempApTime + 0.3f;
                prepareStartSprite.color = _col;

                if (padType != PadType.RANDOM)
                {
                    // The end ring fades in as the start ring shrinks: alpha 0 when touchable
                    // begins, 1 at timeout.
                    _col = prepareEndSprite.color;
                    _col.g = currentAppearTime / tempApTime;
                    _col.a = 1 - (currentAppearTime / tempApTime);
                    prepareEndSprite.color = _col;
                }
                // Same kind of scaling as in the intro. Under TimeBoost in a raid, skill_icon_45
                // uses buffEffectStat minus dotDamageMultiply: buff 1.2 and dot 0.1 give 2 - 1.2 +
                // 0.1 = 0.9.
                float timeScaleValue = 1f;

                for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
                {
                    if (ingameManager.skillOpt[i] == "TimeBoost")
                    {
                        for (int j = 0; j < ingameManager.combatSkills.Count; ++j)
                        {
                            if ((ingameManager.combatSkills[j].IsActive()
                            && ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_21"
                            || ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_45"))
                            {
                                if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_45" && ingameManager is RaidCombatManager)
                                {
                                    timeScaleValue = (float)(2f - ingameManager.combatSkills[j].combatSkill.buffEffectStat
                                                            + ingameManager.combatSkills[j].combatSkill.dotDamageMultiply);
                                }
                                else
                                {
                                    timeScaleValue = 2f - (float)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
                                }
                                break;
                            }
                        }

                        break;
                    }
                    else if (ingameManager.skillOpt[i] == "TimeBreak")
                    {
                        for (int j = 0; j < ingameManager.combatSkills.Count; ++j)
                        {
                            if ((ingameManager.combatSkills[j].IsActive()
                            && ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_21"
                            || ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_45"))
                            {
                                if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_45" && ingameManager is RaidCombatManager)
                                {
                                    timeScaleValue = 2f - (float)ingameManager.combatSkills[j].combatSkill.dotDamageMultiply;
                                }
                                else
                                {
                                    timeScaleValue = 2f - (float)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
                                }
                                break;
                            }
                        }

                        break;
                    }
                }

                currentAppearTime -= Time.deltaTime * timeScaleValue;

            }

            // Adds up the time spent touchable, including frozen time; DeletePadSingle reports it.
            clearTime += Time.deltaTime;

            // With PadLightning in skillOpt, the pad clears itself through DeletePadByType on its
            // first touchable frame, even while timeStop is set.
            for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
            {
                if (ingameManager.skillOpt[i] == "PadLightning")
                {
                    DeletePadByType();
                    ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_13");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Counts the cool time down. Once it is negative, the pad is reset first and then CoolTimeout
    /// is called with the slot index.
    /// </summary>
    void ProcessCool()
    {
        if (currentCoolTime < 0f)
        {
            Init();
            combatManager.CoolTimeout(mIndex);
        }
        else
        {
            currentCoolTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Plays the switch to a new type over CHANGE_PAD_TIME. With 0.25: from 0.25 down to 0.2 it
    /// only waits; from 0.2 to 0 it plays the new loop each frame and clears rotation, multi-touch
    /// label and amoeba icon; at or below 0 it restores the saved status. The lifetime does not
    /// count down meanwhile.
    /// </summary>
    void ProcessPadTypeChange()
    {
        if (typeChangeTime > CHANGE_PAD_TIME * (4f / 5f))
        {
            typeChangeTime -= Time.deltaTime * changeSpeed;
        }
        else if (typeChangeTime > 0f)
        {
            padAnimator.Play(playClipNameLoop);

            padAnimator.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);

            multiTouchCountLabel.gameObject.SetActive(false);
            amoebaIcon.ResetIcon();


            typeChangeTime -= Time.deltaTime * changeSpeed;
        }
        else
        {
            // Returns to the status saved in beforePadStatus, which ChangeSpecialToNomal sets to
            // POSSIBLE_TOUCH_DELAY.
            ChangePadStatusToBefore();
        }
    }

    /// <summary>
    /// Handles a tap on a touchable pad. SLICE has no case here, so a tap leaves a slice pad alone;
    /// it can only be cleared through Sliced.
    /// </summary>
    public void ProcessClick()
    {
        switch (padType)
        {
            case PadType.NORMAL:
            case PadType.AMOEBA_CORE:
            case PadType.COUNTER_DEFENCE:
            case PadType.MOVING:
            case PadType.RANDOM:
            case PadType.LONG_TOUCH:
            case PadType.AMOEBA_PIECE:
            case PadType.COUNTER_OFFENCE:
                DeletePadByType();
                break;
            case PadType.MULTI_TOUCH:
                // Under the SINGLE pattern a multi-touch pad loses one tap per touch and clears on
                // the last one; any area pattern clears it on the first tap. Example: a count of 3
                // takes three taps, the first two only lowering the label to 2 and then 1.
                if (multiTouchCount == 1)
                {
                    DeletePadByType();
                }
                else
                {
                    if (DeleteOption != "SINGLE")
                    {
                        DeletePadByType();
                    }
                    else
                    {
                        multiTouchCount--;
                        this.multiTouchCountLabel.text = multiTouchCount.ToString();

                        multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Reset();
                        multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Play(true);

                        // Partial hits play a break effect and the current attack or defence clip
                        // without clearing the pad or changing any statistics.
                        if (phaseType == Phase.OFFENCE)
                        {
                            ingameManager.padEffectManager.ShowBreak(mIndex, "FireWindBreak", transform.localPosition);
                            if (ingameManager.configSFX)
                            {
                                AudioSource.PlayClipAtPoint(audioClipAttack[attackAudioIndex], transform.position);
                            }
                        }
                        else
                        {
                            ingameManager.padEffectManager.ShowBreak(mIndex, "BlueShieldBreak", transform.localPosition);
                            if (ingameManager.configSFX)
                            {
                                AudioSource.PlayClipAtPoint(audioClipDefence[defenceAudioIndex], transform.position);
                            }
                        }
                    }
                }
                break;
        }
    }



    /// <summary>
    /// Sets the intro, loop and break clip names for a type and phase. A type with no case for the
    /// given phase leaves the three names as they were. A critical pad gets CritBreak, so this has
    /// to run after isCritical is final.
    /// </summary>
    void FindPadClipName(PadType padType, Phase phase)
    {
        if (phase == Phase.OFFENCE)
        {
            switch (padType)
            {
                case PadType.NORMAL:
                case PadType.AMOEBA_CORE:
                case PadType.MOVING:
                case PadType.LONG_TOUCH:
                case PadType.AMOEBA_PIECE:
                    playClipNamePtr = "FireWindPtr";
                    playClipNameLoop = "FireWindLoop";
                    playClipNameBreak = "FireWindBreak";
                    break;
                case PadType.RANDOM:
                    playClipNamePtr = "FireWindPtr";
                    playClipNameLoop = "FireRandomPadLoop";
                    playClipNameBreak = "CritBreak";
                    break;
                case PadType.SLICE:
                    // Slice pads also turn their animator here, using the direction already set.
                    RotateTargetSprite();
                    playClipNamePtr = "FireSlicePtr";
                    playClipNameLoop = "FireSliceLoop";
                    playClipNameBreak = "FireWindBreak";
                    break;
                case PadType.MULTI_TOUCH:
                    playClipNamePtr = "FireWindPtr";
                    playClipNameLoop = "FireWindLoop";
                    playClipNameBreak = "FireWindBreak";
                    break;
            }

        }
        else
        {
            switch (padType)
            {
                case PadType.NORMAL:
                case PadType.AMOEBA_CORE:
                case PadType.COUNTER_DEFENCE:
                case PadType.MOVING:
                case PadType.LONG_TOUCH:
                case PadType.AMOEBA_PIECE:
                    playClipNamePtr = "BlueShieldPtr";
                    playClipNameLoop = "BlueShieldLoop";
                    playClipNameBreak = "BlueShieldBreak";
                    break;
                case PadType.RANDOM:
                    playClipNamePtr = "BlueShieldPtr";
                    playClipNameLoop = "BlueRandomPadLoop";
                    playClipNameBreak = "CritBreak";
                    break;
                case PadType.SLICE:
                    RotateTargetSprite();
                    playClipNamePtr = "BlueSlicePtr";
                    playClipNameLoop = "BlueSliceLoop";
                    playClipNameBreak = "BlueShieldBreak";
                    break;
                case PadType.MULTI_TOUCH:
                    playClipNamePtr = "BlueShieldPtr";
                    playClipNameLoop = "BlueShieldLoop";
                    playClipNameBreak = "BlueShieldBreak";
                    break;
            }
        }

        if (isCritical)
        {
            playClipNameBreak = "CritBreak";
        }
    }

    /// <summary>
    /// Turns the slice arrow to match direction: LEFT is the unrotated sprite, UP is -90, DOWN 90
    /// and RIGHT 180 degrees around z. A null direction or NONE leaves the rotation as it is.
    /// </summary>
    void RotateTargetSprite()
    {  
        if (direction != null)
        {
            switch (direction.Value)
            {
                case Direction.UP:
                    padAnimator.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                    break;
                case Direction.DOWN:
                    padAnimator.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
                    break;
                case Direction.RIGHT:
                    padAnimator.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
                    break;
                case Direction.LEFT:
                    break;
            }
        }
    }

    /// <summary>
    /// Freezes the pad by switching to NONE and saving the current status. The guard stops a second
    /// call from overwriting the saved status with NONE. Example: POSSIBLE_TOUCH_DELAY followed by
    /// two calls still restores POSSIBLE_TOUCH_DELAY.
    /// </summary>
    public void ChangePadStatusToNone()
    {
        if (status != PadStatus.NONE)
        {
            beforePadStatus = status;
            status = PadStatus.NONE;
        }
    }

    /// <summary>
    /// Restores the saved status and clears the saved value to NONE, so two calls in a row leave
    /// the pad in NONE.
    /// </summary>
    public void ChangePadStatusToBefore()
    {
        status = beforePadStatus;
        beforePadStatus = PadStatus.NONE;
    }

    // Destroy Ingame Memory
    public void Destroy()
    {
        // The two glow objects are destroyed explicitly before the pad's own GameObject.
        NGUITools.Destroy(padBackAnimator);
        NGUITools.Destroy(padBackSkillAnimator);
        NGUITools.Destroy(gameObject);
    }

    /// <summary>
    /// Picks one of four directions with equal odds. Range(1, 5) on ints yields 1 to 4, so the LEFT
    /// start value only serves as a default.
    /// </summary>
    Direction FindDirection()
    {
        Direction direction = Direction.LEFT;
        int randomValue = UnityEngine.Random.Range(1, 5);
        switch (randomValue)
        {
            case 1:
                direction = Direction.UP;
                break;
            case 2:
                direction = Direction.LEFT;
                break;
            case 3:
                direction = Direction.DOWN;
                break;
            case 4:
                direction = Direction.RIGHT;
                break;
        }

        return direction;
    }

    /// <summary>
    /// Clears this pad. It counts the pad, applies BloodSucking healing, reports to combatManager,
    /// picks and plays the hit sound and updates statistics. Without forceDelete it also spawns
    /// amoeba pieces or re-rolls a RANDOM pad. It ends with the break effect and Init, except in
    /// the RANDOM case. It never clears neighbours itself, so area clears do not chain.
    /// </summary>
    public void DeletePadSingle(bool forceDelete)
    {
        if (padBackAnimator.activeSelf)
        {
            padBackAnimator.SetActive(false);
        }
        if (padBackSkillAnimator.activeSelf)
        {
            padBackSkillAnimator.SetActive(false);
        }

        ingameManager.combatResult.AddAllPadCount();

        // Heals by the summed buffEffectStat of skill_icon_33 entries among the first three
        // combatSkills, so combatSkills needs at least three entries here. HP is capped at max:
        // current 90, max 100 and a heal of 15 set 100 and show +10. At full HP the heal becomes 0
        // and no effect plays.
        for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
        {
            if (ingameManager.skillOpt[i] == "BloodSucking")
            {
                int recoveryValue = 0;
                for (int j = 0; j < 3; ++j) 
                {
                    if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_33")
                    {
                        recoveryValue += (int)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
                    }
                }
                if (ingameManager.playerCombatStat.GetCurrentHp(ingameManager.integrity) + recoveryValue < ingameManager.playerCombatStat.GetMaxHp())
                {
                    ingameManager.playerCombatStat.SetCurrentHp(ingameManager.integrity, ingameManager.playerCombatStat.GetCurrentHp(ingameManager.integrity) + recoveryValue);
                }
                else
                {
                    recoveryValue = ingameManager.playerCombatStat.GetMaxHp() - ingameManager.playerCombatStat.GetCurrentHp(ingameManager.integrity);
                    ingameManager.playerCombatStat.SetCurrentHp(ingameManager.integrity, ingameManager.playerCombatStat.GetMaxHp());
                }
                if (recoveryValue > 0)
                {
                    ingameManager.playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + recoveryValue.ToString());
                    ingameManager.ShowPlayerHpLabel();
                    ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_33");

                    ingameManager.playerHpBarHighLight.Warning(1);
                    ingameManager.padEffectManager.ShowBloodSucking(mIndex);
                }
                break;
            }
        }

        multiTouchCountLabel.gameObject.SetActive(false);
        prepareStartSprite.gameObject.SetActive(false);
        prepareEndSprite.gameObject.SetActive(false);
        // An offence-phase AMOEBA_CORE, and any RANDOM pad, skip the Clicked report and the camera
        // shake. Every other pad reports, with the third argument true only for COUNTER_OFFENCE.
        if (phaseType == Phase.OFFENCE && padType == PadType.AMOEBA_CORE || padType == PadType.RANDOM)
        {

        }
        else
        {
            combatManager.Clicked(mIndex, isCritical, padType == PadType.COUNTER_OFFENCE ? true : false);
            if (isCritical || padType == PadType.COUNTER_OFFENCE)
            {
                camera3D.GetComponent<CameraShake>().Critical();
            }
        }

        // Area patterns replace the break clip with ChainExplosion, both for this pad and for
        // neighbours cleared by an area hit.
        switch (DeleteOption)
        {
            case "VERTICAL":
            case "HORIZON":
            case "CROSS":
            case "CROSS_R":
                playClipNameBreak = "ChainExplosion";
                break;
            case "PAD_LIGHTNING":
                break;
        }

        // Clip indices follow the combo count. Combos 1 to 7 use index combo - 1. From 8 on,
        // (combo - 7) % 7 below 4 picks the last clip and otherwise a random index from 0 to 6:
        // combo 8 or 14 gives the last clip, combo 11 a random one. The clip lists therefore need
        // at least seven entries.
        if (ingameManager.configSFX)
        {
            if (ingameManager.GetComboCount() < 8)
            {
                if (phaseType == Phase.OFFENCE)
                {
                    attackAudioIndex = ingameManager.GetComboCount() - 1;
                }
                else
                {
                    if (padType == PadType.COUNTER_OFFENCE)
                    {
                        attackAudioIndex = ingameManager.GetComboCount() - 1;
                    }
                    else
                    {
                        defenceAudioIndex = ingameManager.GetComboCount() - 1;
                    }

                }
            }
            else
            {
                if ((ingameManager.GetComboCount() - 7) % 7 < 4)
                {
                    if (phaseType == Phase.OFFENCE)
                    {
                        attackAudioIndex = audioClipAttack.Count - 1;
                    }
                    else
                    {
                        if (padType == PadType.COUNTER_OFFENCE)
                        {
                            attackAudioIndex = audioClipAttack.Count - 1;
                        }
                        else
                        {
                            defenceAudioIndex = audioClipDefence.Count - 1;
                        }
                    }
                }
                else
                {
                    if (phaseType == Phase.OFFENCE)
                    {
                        attackAudioIndex = UnityEngine.Random.Range(0, 7);
                    }
                    else
                    {
                        if (padType == PadType.COUNTER_OFFENCE)
                        {
                            attackAudioIndex = UnityEngine.Random.Range(0, 7);
                        }
                        else
                        {
                            defenceAudioIndex = UnityEngine.Random.Range(0, 7);
                        }
                    }
                }
            }

            // A combo of 0 would have produced index -1 above; this resets both indices to 0.
            if (ingameManager.GetComboCount() == 0)
            {
                attackAudioIndex = 0;
                defenceAudioIndex = 0;
            }

            if (ingameManager.configSFX)
            {
                // A critical clear plays only audioClipCritical. A non-critical RANDOM pad matches
                // neither list and plays nothing.
                if (!isCritical)
                {
                    if (padType == PadType.NORMAL || padType == PadType.MULTI_TOUCH || padType == PadType.AMOEBA_CORE || padType == PadType.AMOEBA_PIECE
                        || padType == PadType.COUNTER_DEFENCE || padType == PadType.COUNTER_OFFENCE || padType == PadType.MOVING || padType == PadType.LONG_TOUCH)
                    {
                        if (phaseType == Phase.OFFENCE)
                        {
                            AudioSource.PlayClipAtPoint(audioClipAttack[attackAudioIndex], transform.position);
                        }
                        if (phaseType == Phase.DEFENCE)
                        {
                            if (padType == PadType.COUNTER_OFFENCE)
                            {
                                AudioSource.PlayClipAtPoint(audioClipAttack[attackAudioIndex], transform.position);
                            }
                            else
                            {
                                AudioSource.PlayClipAtPoint(audioClipDefence[defenceAudioIndex], transform.position);
                            }
                        }
                    }
                    else if (padType == PadType.SLICE)
                    {
                        AudioSource.PlayClipAtPoint(audioClipSlice[sliceAudioIndex], transform.position);
                    }
                }
                else
                {
                    AudioSource.PlayClipAtPoint(audioClipCritical, transform.position);
                }
            }
        }

        if (isCritical)
        {
            ingameManager.padEffectManager.ShowCritical(mIndex);
        }
        ingameManager.combatResult.AddClearPadCount();
        ingameManager.combatResult.AddClearPadTime(clearTime);
        // Offence clears and counter hits during defence both count as offence clears; only other
        // defence clears count as defence.
        if (phaseType == Phase.OFFENCE)
        {
            ingameManager.combatResult.AddOffencePadClearCount();
        }
        else if (padType == PadType.COUNTER_OFFENCE)
        {
            ingameManager.combatResult.AddOffencePadClearCount();
            ingameManager.padEffectManager.ShowCounter(mIndex);
        }
        else
        {
            ingameManager.combatResult.AddDefencePadClearCount();
        }

        if (padType == PadType.SLICE)
        {
            ingameManager.combatResult.AddSlicePadClearCount();
        }
        else if (padType == PadType.MULTI_TOUCH)
        {
            ingameManager.combatResult.AddMultiTouchClearCount();
        }



        // Tells the monster missile manager that this slot was cleared, matching the missile fired
        // for defence pads in Selected.
        if (phaseType == Phase.DEFENCE)
        {
            ingameManager.monsterMoveManager.PadClear(mIndex);
        }

        if (padType != PadType.NORMAL)
        {
            ingameManager.phaseChangeSoundEffect.specialPadClear++;
        }

        


        if (forceDelete == false)
        {
            // Free slots are collected while this pad is still live, so the core's own slot is
            // never chosen. Up to amoebaCount of them are filled at random, stopping early if
            // slots run out. Each piece gets a forecast of at least 0.5 and at least 1.3 s after
            // it: a core with forecast 0.3 and appearTime 1.0 passes 0.5 and 1.6.
            if (padType == PadType.AMOEBA_CORE)
            {
                List<int> startPadList = new List<int>();
                for (int i = 0; i < ingameManager.padsList.Count; i++)
                {
                    if (!ingameManager.padsList[i].IsLive())
                    {
                        startPadList.Add(i);
                    }
                }
                for (int i = 0; i < amoebaCount; i++)
                {
                    if (startPadList.Count == 0)
                    {
                        break;
                    }
                    int genIndex = UnityEngine.Random.Range(0, startPadList.Count);
                    ingameManager.padsList[startPadList[genIndex]].Selected(CombatPlayManager.GetPadPositionByIndex(startPadList[genIndex]), false, 8, phaseType, forecastTime < 0.5f ? 0.5f : forecastTime, appearTime - forecastTime < 1.3f ? 1.3f + forecastTime : appearTime);
                    // Set after Selected because the piece's Init leaves amoebaCorePos alone, and
                    // the slide only starts on the piece's next update.
                    ingameManager.padsList[startPadList[genIndex]].SetAmoebaCorePosition(gameObject.transform.position);
                    startPadList.RemoveAt(genIndex);
                }
                if (ingameManager.configSFX)
                {
                    AudioSource.PlayClipAtPoint((AudioClip)UnityEngine.Resources.Load("Sound/CombatSE/SkillSE/se_skill_24"), ingameManager.transform.position);
                }
            }
            // Re-spawns this same pad in place with a 50% critical chance, a 0.1 forecast and the
            // current appearTime. Picking from index 1 skips the first entry, id 0 (NORMAL), so a
            // defence pad gets id 1 to 5 and an offence pad 1, 2, 3 or 5.
            if (padType == PadType.RANDOM)
            {
                List<int> genArray = new List<int>();
                if (phaseType == Phase.DEFENCE)
                {
                    genArray.Add(0);
                    genArray.Add(1);
                    genArray.Add(2);
                    genArray.Add(3);
                    genArray.Add(4);
                    genArray.Add(5);

                }
                else
                {
                    genArray.Add(0);
                    genArray.Add(1);
                    genArray.Add(2);
                    genArray.Add(3);
                    genArray.Add(5);

                }

                Selected(CombatPlayManager.GetPadPositionByIndex(mIndex), UnityEngine.Random.Range(0, 2) == 0 ? true : false, genArray[UnityEngine.Random.Range(1, genArray.Count)], phaseType, 0.1f, appearTime);
                if (ingameManager.configSFX)
                {
                    AudioSource.PlayClipAtPoint((AudioClip)UnityEngine.Resources.Load("Sound/CombatSE/SkillSE/se_skill_24"), ingameManager.transform.position);
                }

                // The break effect uses the clip chosen by the new spawn's FindPadClipName. The
                // early return skips the Init below, which would undo the re-spawn.
                ingameManager.padEffectManager.ShowBreak(mIndex, playClipNameBreak, transform.localPosition);
                return;
            }


        }

        ingameManager.padEffectManager.ShowBreak(mIndex, playClipNameBreak, transform.localPosition);
        Init();
    }

    /// <summary>
    /// Applies DeleteOption. SINGLE clears only this pad. An area pattern finds the slot nearest
    /// the pad's current position, collects live pads in that slot's column, row or both, clears or
    /// decrements them, shows chain explosions along the pattern and clears this pad last.
    /// </summary>
    public void DeletePadByType()
    {
        prepareStartSprite.gameObject.SetActive(false);
        prepareEndSprite.gameObject.SetActive(false);

        if (DeleteOption == "SINGLE")
        {
            DeletePadSingle(false);
            return;
        }

        List<int> pads2List = new List<int>();
        List<float> dist = new List<float>();
        // Nearest of the 24 slot positions is used because moving pads drift off their slot; on a
        // tie the lower index wins.
        for (int i = 0; i < 24; ++i)
        {
            dist.Add(Vector3.Distance(gameObject.transform.localPosition, CombatPlayManager.GetPadPositionByIndex(i)));
        }
        int tIndex = 0;
        for (int i = 0; i < 24; ++i)
        {
            if (dist[i] < dist[tIndex])
            { 
                tIndex = i;
            }
        }

        List<int> clearLightning = new List<int>();
        // PAD_LIGHTNING has no case, so both lists stay empty and only this pad is cleared.
        switch (DeleteOption)
        {
            // Column pads are those whose current x lies strictly within 65 of the slot's x.
            // Explosion slots step by 6, the row width: slot 8 gives 14, 20 and 2, without slot 8
            // itself.
            case "VERTICAL":
                for (int i = 0; i < 24; ++i)
                {
                    if (ingameManager.padsList[i].gameObject.transform.localPosition.x < CombatPlayManager.GetPadPositionByIndex(tIndex).x + 65f)
                    {
                        if (ingameManager.padsList[i].gameObject.transform.localPosition.x > CombatPlayManager.GetPadPositionByIndex(tIndex).x - 65f)
                        {
                            pads2List.Add(i);
                        }
                    }
                }
                for (int i = tIndex + 6; i < 24; i += 6)
                {
                    clearLightning.Add(i);
                }
                for (int i = tIndex - 6; i >= 0; i -= 6)
                {
                    clearLightning.Add(i);
                }
                ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_08");
                break;
            case "HORIZON":
                for (int i = 0; i < 24; ++i)
                {
                    if (ingameManager.padsList[i].gameObject.transform.localPosition.y < CombatPlayManager.GetPadPositionByIndex(tIndex).y + 65f)
                    {
                        if (ingameManager.padsList[i].gameObject.transform.localPosition.y > CombatPlayManager.GetPadPositionByIndex(tIndex).y - 65f)
                        {
                            pads2List.Add(i);
                        }
                    }
                }
                // The row runs for six slots from tIndex - tIndex % 6, so slot 8 gives 6 to 11.
                // The slot equal to mIndex is left out.
                for (int i = tIndex - (tIndex % 6); i < tIndex - (tIndex % 6) + 6; ++i)
                {
                    if (mIndex == i) continue;

                    clearLightning.Add(i);
                }

                ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_09");

                break;
            case "CROSS":
            // CROSS and CROSS_R cover the same area. A pad found in the column skips the row test,
            // so it is added only once. Explosions cover the column plus the row without tIndex,
            // and the two options differ only in the buff icon they flash.
            case "CROSS_R":
                for (int i = 0; i < 24; ++i)
                {
                    if (ingameManager.padsList[i].gameObject.transform.localPosition.x < CombatPlayManager.GetPadPositionByIndex(tIndex).x + 65f)
                    {
                        if (ingameManager.padsList[i].gameObject.transform.localPosition.x > CombatPlayManager.GetPadPositionByIndex(tIndex).x - 65f)
                        {
                            pads2List.Add(i);
                            continue;
                        }
                    }
                    if (ingameManager.padsList[i].gameObject.transform.localPosition.y < CombatPlayManager.GetPadPositionByIndex(tIndex).y + 65f)
                    {
                        if (ingameManager.padsList[i].gameObject.transform.localPosition.y > CombatPlayManager.GetPadPositionByIndex(tIndex).y - 65f)
                        {
                            pads2List.Add(i);
                        }
                    }
                }
                for (int i = tIndex + 6; i < 24; i += 6)
                {
                    clearLightning.Add(i);
                }
                for (int i = tIndex - 6; i >= 0; i -= 6)
                {
                    clearLightning.Add(i);
                }
                for (int i = tIndex - (tIndex % 6); i < tIndex - (tIndex % 6) + 6; ++i)
                {
                    if (tIndex == i) continue;
                    clearLightning.Add(i);
                }
                if (DeleteOption == "CROSS")
                {
                    ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_10");
                }
                else
                {
                    ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_38");
                }

                break;
        }

        // Neighbours go through DeletePadSingle, not DeletePadByType, so their own patterns are
        // not applied. A multi-touch neighbour with more than one tap left only loses one tap and
        // plays clip 0.
        foreach (var i in pads2List)
        {
            if (i == mIndex) continue;
            if (ingameManager.padsList[i].IsLive())
            {
                if (ingameManager.padsList[i].padType == PadType.MULTI_TOUCH)
                {
                    if (ingameManager.padsList[i].multiTouchCount == 1)
                    {
                        ingameManager.padsList[i].DeletePadSingle(false);
                    }
                    else
                    {
                        ingameManager.padsList[i].multiTouchCount--;
                        ingameManager.padsList[i].multiTouchCountLabel.text = ingameManager.padsList[i].multiTouchCount.ToString();

                        ingameManager.padsList[i].multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Reset();
                        ingameManager.padsList[i].multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Play(true);

                        if (ingameManager.configSFX)
                        {
                            if (phaseType == Phase.OFFENCE)
                            {
                                AudioSource.PlayClipAtPoint(audioClipAttack[0], transform.position);
                            }
                            if (phaseType == Phase.DEFENCE)
                            {
                                AudioSource.PlayClipAtPoint(audioClipDefence[0], transform.position);
                            }
                        }
                    }
                }
                else
                {
                    ingameManager.padsList[i].DeletePadSingle(false);
                }
            }
        }

        // Explosions play on every pattern slot, whether or not a live pad is there.
        for (int i = 0; i < clearLightning.Count; i++)
        {
            ingameManager.padEffectManager.ShowBreak(clearLightning[i], "ChainExplosion", CombatPlayManager.GetPadPositionByIndex(clearLightning[i]));
        }
        // This pad is cleared last, after its neighbours.
        DeletePadSingle(false);

    }

    public PadStatus GetStatus()
    {
        return status;
    }

    public bool IsLive()
    {
        return live;
    }

    /// <summary>
    /// Starts from SINGLE and lets each active combat skill with a listed icon set the pattern. If
    /// several are active, the last one in combatSkills wins. Init calls this, so the pattern is
    /// fixed at spawn.
    /// </summary>
    void ResetDeleteOption()
    {
        DeleteOption = "SINGLE";
        foreach (var passiveSkill in ingameManager.combatSkills)
        {
            if (passiveSkill.IsActive())
            {
                switch (passiveSkill.GetIconSpriteName())
                {
                    case "skill_icon_08":
                        DeleteOption = "VERTICAL";
                        break;
                    case "skill_icon_09":
                        DeleteOption = "HORIZON";
                        break;
                    case "skill_icon_10":
                        DeleteOption = "CROSS";
                        break;
                    case "skill_icon_38":
                        DeleteOption = "CROSS_R";
                        break;
                    case "skill_icon_13":
                        DeleteOption = "PAD_LIGHTNING";
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Turns a live special pad in either delay state into a normal one. It plays the skill_icon_24
    /// sound, clears the special visuals, picks normal clips and pulses the pad's scale tween.
    /// Outside those states, or when not live, nothing happens.
    /// </summary>
    public void ChangeSpecialToNomal()
    {
        if (status == PadStatus.IMPOSSIBLE_TOUCH_DELAY || status == PadStatus.POSSIBLE_TOUCH_DELAY)
        {
            if (live)
            {
                if (ingameManager.configSFX)
                {
                    for (int i = 0; i < ingameManager.combatSkills.Count; ++i)
                    {
                        if (ingameManager.combatSkills[i].GetIconSpriteName() == "skill_icon_24")
                        {
                            AudioSource.PlayClipAtPoint(ingameManager.combatSkills[i].skillSound, ingameManager.transform.position);
                        }
                    }
                }
                movingPadEffect.gameObject.SetActive(false);
                padType = PadType.NORMAL;
                amoebaIcon.ResetIcon();
                multiTouchCountLabel.gameObject.SetActive(false);
                FindPadClipName(padType, phaseType);

                // Whichever delay state the pad was in, it resumes as touchable after the change.
                // The lifetime does not count down during PAD_TYPE_CHANGE, so the conversion adds
                // the change time to the pad's life.
                beforePadStatus = PadStatus.POSSIBLE_TOUCH_DELAY;
                status = PadStatus.PAD_TYPE_CHANGE;
                // The tween is only reset while disabled, so a pulse already running carries on
                // when Play is called again.
                if (GetComponent<TweenScale>().enabled == false)
                {
                    GetComponent<TweenScale>().Reset();
                }
                GetComponent<TweenScale>().Play(true);
            }
        }
    }

    /// <summary>
    /// Ends a live pad with its break effect and the first attack or defence clip, without
    /// reporting to combatManager or the statistics, then resets it.
    /// </summary>
    public void EndBreak()
    {
        if (live)
        {
            amoebaIcon.ResetIcon();
            multiTouchCountLabel.gameObject.SetActive(false);
            prepareStartSprite.gameObject.SetActive(false);
            prepareEndSprite.gameObject.SetActive(false);

            padBackAnimator.SetActive(false);
            padBackSkillAnimator.SetActive(false);


            status = PadStatus.NONE;

            ingameManager.padEffectManager.ShowBreak(mIndex, playClipNameBreak, transform.localPosition);
            if (ingameManager.configSFX)
            {
                if (phaseType == Phase.OFFENCE)
                {
                    AudioSource.PlayClipAtPoint(audioClipAttack[0], transform.position);
                }
                if (phaseType == Phase.DEFENCE)
                {
                    if (padType == PadType.COUNTER_OFFENCE)
                    {
                        AudioSource.PlayClipAtPoint(audioClipAttack[0], transform.position);
                    }
                    else
                    {
                        AudioSource.PlayClipAtPoint(audioClipDefence[0], transform.position);
                    }
                }
            }
            Init();

        }
    }

    public bool IsCritical()
    {
        return isCritical;
    }

    /// <summary>
    /// Marks the pad critical and shows the glow. The break clip stays whatever FindPadClipName
    /// last chose.
    /// </summary>
    public void ChangePadToCritcal()
    {
        isCritical = true;
        padBackAnimator.SetActive(true);
    }
    /// <summary>
    /// Adds lifetime bonuses. LongLifePad checks the first three combatSkills for active
    /// skill_icon_28 and skill_icon_44, and a Time item adds the stat of the first buffSkill_icon_4
    /// item. The total extends appearTime, currentAppearTime and the slot's missile together:
    /// bonuses of 0.5 and 0.3 turn appearTime 2 into 2.8.
    /// </summary>
    public void ChangePadToLongLife()
    {
        for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
        {
            if (ingameManager.skillOpt[i] == "LongLifePad")
            {
                padBackSkillAnimator.SetActive(true);
                for (int j = 0; j < 3; ++j)
                {
                    if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_28"
                        && ingameManager.combatSkills[j].IsActive())
                    {
                        addTime += (float)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
                        ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_28");
                    }
                    if (ingameManager.combatSkills[j].GetIconSpriteName() == "skill_icon_44"
                        && ingameManager.combatSkills[j].IsActive())
                    {
                        addTime += (float)ingameManager.combatSkills[j].combatSkill.buffEffectStat;
                        ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", "skill_icon_44");
                    }
                }
            }
        }

        for (int i = 0; i < ingameManager.itemOpt.Count; ++i)
        {
            if (ingameManager.itemOpt[i] == "Time")
            {
                padBackSkillAnimator.SetActive(true);
                for (int j = 0; j < ingameManager.itemList.Count; ++j)
                {
                    if (ingameManager.itemList[j].GetIconSpriteName() == "buffSkill_icon_4")
                    {
                        addTime += (float)ingameManager.itemList[j].combatSkill.buffEffectStat;
                        ingameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", ingameManager.itemList[j].GetIconSpriteName());
                        break;
                    }
                }
                break;
            }
        }

        // Only a positive total changes the timers; the missile is not touched otherwise.
        if (addTime > 0f)
        {
            appearTime += addTime;
            currentAppearTime += addTime;
            ingameManager.monsterMoveManager.monsterMissileList[mIndex].GetComponent<MonsterMissile>().AddTime(addTime);
        }
    }

    /// <summary>
    /// Returns true when the touch was taken: only a touchable pad that is not a slice pad reacts.
    /// </summary>
    public bool ClearTouched(float x, float y)
    {
        if (status == PadStatus.POSSIBLE_TOUCH_DELAY && padType != PadType.SLICE)
        {
            ProcessClick();

            return true;
        }

        return false;
    }


    /// <summary>
    /// Shows a touch marker at the screen point and, unless Invincibility or a Shield item guards,
    /// plays the miss feedback, calls MissTouch and counts a failure. Under SummonLightning or
    /// PadLightning nothing happens. Here Shield guards in both phases, whereas the timeout guard
    /// honours it only in defence.
    /// </summary>
    public void MissTouched(float x, float y)
    {
        bool isOn = true;
        for (int i = 0; i < ingameManager.skillOpt.Count; ++i)
        {
            if (ingameManager.skillOpt[i] == "SummonLightning"
                || ingameManager.skillOpt[i] == "PadLightning")
            {
                isOn = false;
                break;
            }
        }
        if (isOn)
        {
            // Touch coordinates are screen pixels; the 2D camera turns them into world space for
            // the effects.
            Vector3 mouseWorldPoint = camera2D.ScreenToWorldPoint(new Vector3(x, y, 0f));
            ingameManager.padEffectManager.ShowTouchPoint(mouseWorldPoint.x, mouseWorldPoint.y);
            bool isOn2 = true;
            foreach (var str in ingameManager.skillOpt)
            {
                if (str == "Invincibility")
                {
                    isOn2 = false;
                    ingameManager.padEffectManager.ShowGuard(mouseWorldPoint.x, mouseWorldPoint.y);

                    break;
                }
            }
            foreach (var str in ingameManager.itemOpt)
            {
                if (str == "Shield")
                {
                    isOn2 = false;
                    ingameManager.padEffectManager.ShowGuard(mouseWorldPoint.x, mouseWorldPoint.y);

                    break;
                }
            }

            if (isOn2)
            {
                ingameManager.padEffectManager.ShowBad(mouseWorldPoint.x, mouseWorldPoint.y);
                ingameManager.warningSprite.Warning();
                if (ingameManager.configSFX)
                {
                    AudioSource.PlayClipAtPoint(audioClipMissTouch, transform.position, 1f);
                }
                if (ingameManager.configVibrate)
                {
                    Handheld.Vibrate();
                }
                combatManager.MissTouch(isCritical);
                ingameManager.combatResult.AddFailCount();
            }
        }
    }

    /// <summary>
    /// Slice pads clear only here, and only while touchable. Other pad types cleared this way go
    /// through the same DeletePadByType path.
    /// </summary>
    public void Sliced()
    {
        if (status == PadStatus.POSSIBLE_TOUCH_DELAY)
        {
            DeletePadByType();
        }
    }

    public void Pause()
    {
        ingameManager.padEffectManager.Pause(mIndex);
    }

    public void Resume()
    {
        ingameManager.padEffectManager.Resume(mIndex);
    }

    public void SetAmoebaCorePosition(Vector3 pos)
    {
        amoebaCorePos = pos;
    }

    /// <summary>
    /// Extends the lifetime and the slot's missile by val. During the touchable phase the ring
    /// ratio jumps back: with appearTime 2, forecast 0.5 and currentAppearTime 0.75 the ratio is
    /// 0.5, and adding 1 makes it 1.75 / 2.5 = 0.7.
    /// </summary>
    public void AddTime(float val)
    {
        appearTime += val;
        currentAppearTime += val;
        ingameManager.monsterMoveManager.monsterMissileList[mIndex].GetComponent<MonsterMissile>().AddTime(val);
    }

    public Vector3 GetOriginWorldPosition()
    {
        return originWorldPos;
    }

    /// <summary>
    /// May run before Start has cached the camera, so it looks the camera up on demand.
    /// </summary>
    public Vector3 GetOriginScreenPosition()
    {
        if (camera2D == null)
        {
            camera2D = GameObject.FindWithTag("2DCamera").GetComponent<Camera>();
        }
        Vector3 temp = camera2D.WorldToScreenPoint(originWorldPos);
        temp.z = 0f;
        return temp;
    }
    /// <summary>
    /// Unit heading of a MOVING pad, set in Selected and bent by PadMoveUpdate on collisions and at
    /// the edges.
    /// </summary>
    Vector3 movingDir;
    Camera camera2D, camera3D;
    /// <summary>
    /// Moves a MOVING pad one frame. It first bounces off every other live pad whose stored screen
    /// position is within collisionLength, then off the play-area edges, then translates at the
    /// capped speed in world space.
    /// </summary>
    public void PadMoveUpdate()
    {
        for (int i = 0; i < ingameManager.padsList.Count; ++i)
        {
            if (!ingameManager.padsList[i].IsLive()) continue;
            if (i == mIndex) continue;
            if (Vector3.Distance(ingameManager.padsList[i].screenPos, screenPos) < ingameManager.collisionLength)
            {
                Vector3 hitNorm = Vector3.Normalize(ingameManager.padsList[i].screenPos - screenPos);
                // Mirror reflection: the inner projection already lies along hitNorm, so
                // projecting again changes nothing, and this is movingDir minus twice its
                // component toward the other pad. Example: heading (1,0) toward a pad straight to
                // the right gives (-1,0).
                movingDir = Vector3.Normalize(movingDir - 2f * Vector3.Project(Vector3.Project(movingDir, hitNorm), hitNorm));

                // Each axis is then forced to point away from the other pad. An axis where both
                // screen positions are equal keeps its reflected sign.
                if (screenPos.x < ingameManager.padsList[i].screenPos.x)
                {
                    movingDir.x = -Mathf.Abs(movingDir.x);
                }
                if (screenPos.x > ingameManager.padsList[i].screenPos.x)
                {
                    movingDir.x = Mathf.Abs(movingDir.x);
                }
                if (screenPos.y < ingameManager.padsList[i].screenPos.y)
                {
                    movingDir.y = -Mathf.Abs(movingDir.y);
                }
                if (screenPos.y > ingameManager.padsList[i].screenPos.y)
                {
                    movingDir.y = Mathf.Abs(movingDir.y);
                }
            }
        }

        // Edges are at ±325 on x and ±195 on y in local space. Past an edge the heading is turned
        // back inward, so a pad can overshoot by at most one frame's step.
        if (gameObject.transform.localPosition.x < -325f)
        {
            movingDir.x = Mathf.Abs(movingDir.x);
        }
        if (gameObject.transform.localPosition.x > 325f)
        {
            movingDir.x = -Mathf.Abs(movingDir.x);
        }
        if (gameObject.transform.localPosition.y < -195f)
        {
            movingDir.y = Mathf.Abs(movingDir.y);
        }
        if (gameObject.transform.localPosition.y > 195f)
        {
            movingDir.y = -Mathf.Abs(movingDir.y);
        }

        // With a unit heading this caps the speed at 0.8 world units per second.
        Vector3 vel = Vector3.ClampMagnitude(movingDir, PAD_MOVE_TIME_ONE_CELL);

        gameObject.transform.Translate(vel.x * Time.deltaTime, vel.y * Time.deltaTime, 0f, Space.World);
    }

    /// <summary>
    /// Countdown to the next look swap in ChangeRandom. Init sets it to 0.
    /// </summary>
    float randomChangeTime;

    /// <summary>
    /// Every RANDOM_CHANGE_TIME seconds, swaps the shown loop between the NORMAL and SLICE looks,
    /// randomly toggles the glow and picks a new slice direction; padType itself stays the same.
    /// With randomChangeTime at 0 after Init, the first swap comes on the second call.
    /// </summary>
    void ChangeRandom()
    {
        if (randomChangeTime < 0f)
        {
            padAnimator.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            PadType randomPadType = (PadType)(UnityEngine.Random.Range(0, 2) == 0 ? PadType.NORMAL : PadType.SLICE);
            FindPadClipName(randomPadType, phaseType);
            padBackAnimator.SetActive(UnityEngine.Random.Range(0, 2) == 0 ? true : false);
            if (randomPadType == PadType.SLICE)
            {
                direction = FindDirection();
            }

            padAnimator.Play(playClipNameLoop);

            randomChangeTime = RANDOM_CHANGE_TIME;
        }
        randomChangeTime -= Time.deltaTime;
    }
}
