/*
 * Runs one tutorial pad through a timed life. Generation resets it through Init, picks its type,
 * clips and slice direction, and sets status to IMPOSSIBLE_TOUCH_DELAY. Update plays the prepare
 * clip until currentPrepareTime runs out, then shrinks and recolours the ring sprites until
 * currentAppearTime drops below zero. A tap or slice in that window leads to PadBreak, which
 * reports to the shared IngameManager and acts on the missile at mIndex. Breaking and timing out
 * both end in Init, which sets status to NONE and clears live.
 */
using UnityEngine;


using Zenrilin.Model;
public class TutorialPad : MonoBehaviour {
	/// <summary>
	/// Ring sprite scale at the start and end of the touch window; ProcessPossibleTouchDelay closes
	/// the 125-unit gap evenly over possibleTouchTime.
	/// </summary>
	private const float PREPARE_START_SPRITE_SIZE = 200.0f;
	private const float PREPARE_END_SPRITE_SIZE   = 75.0f;
	public IngameManager ingameManager;
	
	public int mIndex;             //패드가 생성된 위치
	private bool live = false;     //활성화 여부
	public bool pause = false;
	public PadStatus status;       //패드의 현재 상태
	public PadType padType;        //패드의 특수능력 여부
	public Phase phaseType;        //공격인지 방어인지에 대한 여부
	
	private float maxPrepareTime  = 0.5f;   //최대 준비 시간
	private float possibleTouchTime = 10.0f; //실제 터치가 가능한 시간
	private float currentPrepareTime; 
	private float currentAppearTime;
	private Vector3 startPosition;
	private Vector3 endPosition;
	private bool isPress = false;
	public tk2dSpriteAnimator padAnimator;
	/// <summary>
	/// Child created in Start; BreakAnimation shows it and BreakAnimationEnd hides it.
	/// </summary>
	private GameObject padBreakAnimator;
	/// <summary>
	/// Set by FindPadClipName: the prepare clip, the loop for the touch window and the break clip.
	/// </summary>
	private string playClipNamePtr;
	private string playClipNameLoop;
	private string playClipNameBreak;
	public UISprite prepareStartSprite;
	public UISprite prepareEndSprite;
	public UILabel multiTouchCountLabel;
	/// <summary>
	/// Taps still needed on a MULTI_TOUCH pad; the first Generation overload sets 2 and Touched
	/// counts down.
	/// </summary>
	public int multiTouchCount;
	public Direction? direction = null;
	
	public System.Collections.Generic.List<AudioClip> audioClipAttack;
	public System.Collections.Generic.List<AudioClip> audioClipDefence;
	public System.Collections.Generic.List<AudioClip> audioClipSlice;
	
	public AudioClip defenceSpawnSound;
	public AudioClip offenceSpawnSound;
	
	/// <summary>
	/// Indices into the clip lists above, recomputed by PadBreak from the combo count.
	/// </summary>
	public int attackAudioIndex;
	public int defenceAudioIndex;
	public int sliceAudioIndex;
	
	public GameObject timeOutEffect;
	/// <summary>
	/// Pad position in 2D-camera screen pixels with z forced to 0; PadBreak hands it to the player
	/// missile on offence.
	/// </summary>
	public Vector3 screenPos;

	// Use this for initialization
	void Start () {
		ingameManager = GameObject.FindWithTag("IngameManager").GetComponent<IngameManager>();
		
		// The break animator is parented to the pad, scaled up and moved 0.05 along -z from the
		// pad before being hidden.
		padBreakAnimator = NGUITools.AddChild(gameObject, (GameObject)Resources.Load("Ingame/Prefab/PadBreakAnimator", typeof(GameObject)) );
		padBreakAnimator.transform.localScale = new Vector3(70, 70, 1);
		padBreakAnimator.transform.position = gameObject.transform.position;
		padBreakAnimator.transform.Translate(new Vector3(0, 0, -0.05f));
		padBreakAnimator.SetActive(false);

		timeOutEffect = NGUITools.AddChild(gameObject, (GameObject)Resources.Load("Ingame/TimeOutEffect") );
		timeOutEffect.transform.localScale = new Vector3(250, 250, 1);
		timeOutEffect.transform.position = gameObject.transform.position;
		timeOutEffect.transform.Translate(new Vector3(0, 0, -0.12f));
		// The time-out tween drops the effect 20 units below the pad and reports to this object;
		// its scale tween grows it from zero to 250.
		timeOutEffect.GetComponent<TweenPosition>().from = gameObject.transform.position;
		timeOutEffect.GetComponent<TweenPosition>().to = gameObject.transform.position - new Vector3(0, 20, 0);
		timeOutEffect.GetComponent<TweenPosition>().eventReceiver = gameObject;

		timeOutEffect.GetComponent<TweenScale>().from = timeOutEffect.gameObject.transform.localScale*0.0f;
		timeOutEffect.GetComponent<TweenScale>().to = timeOutEffect.gameObject.transform.localScale;
		timeOutEffect.SetActive(false);
		
		screenPos = GameObject.FindWithTag("2DCamera").GetComponent<Camera>().WorldToScreenPoint(transform.position);
		screenPos.z = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// Only the two timed statuses do work; NONE, set by Init, leaves the pad idle.
		switch(status)
		{
			case PadStatus.IMPOSSIBLE_TOUCH_DELAY:
				ProcessImpossibleTouchDelay();
				break;
			case PadStatus.POSSIBLE_TOUCH_DELAY:
				ProcessPossibleTouchDelay();
				break;
			case PadStatus.NONE:
				break;
		}
		
	
	
		// Recomputed each frame so screenPos follows the pad if it moves.
		screenPos = GameObject.FindWithTag("2DCamera").GetComponent<Camera>().WorldToScreenPoint(transform.position);
		screenPos.z = 0;
	}
	
	/// <summary>
	/// Returns the pad to a hidden, idle state: rings back to full size and yellow, the end ring
	/// transparent, counter and animator hidden, both countdowns refilled and live false.
	/// </summary>
	public void Init()
	{
		if(ingameManager == null)
		{
			ingameManager = GameObject.FindWithTag("IngameManager").GetComponent<IngameManager>();
		}
		prepareStartSprite.transform.localScale = new Vector3(PREPARE_START_SPRITE_SIZE, PREPARE_START_SPRITE_SIZE, 1);
		prepareStartSprite.transform.rotation = new Quaternion(0, 0, 0, 0);
		prepareStartSprite.gameObject.SetActive(false);
		prepareEndSprite.gameObject.SetActive(false);
		prepareStartSprite.color = new Color(1, 1, 0, 1);
		prepareEndSprite.color = new Color(1, 1, 0, 0);
		multiTouchCountLabel.gameObject.SetActive(false);
		padAnimator.transform.localRotation = new Quaternion(0, 0, 0, 0);
		padAnimator.gameObject.SetActive(false);
		
		possibleTouchTime = 10.0f;
		currentPrepareTime = maxPrepareTime;
		currentAppearTime = possibleTouchTime;
		live = false;
		status = PadStatus.NONE;
		direction = Zenrilin.Model.Direction.NONE;
	}
	/// <summary>
	/// Starts a pad from an id: 0 means NORMAL and any other id is cast to PadType. startStop sets
	/// pause, which freezes the touch countdown.
	/// </summary>
	public void Generation(Phase phase, int specialPadId, bool startStop)
	{
		Init();
		pause = startStop;
		phaseType = phase;
		if(specialPadId == 0)
			padType = PadType.NORMAL;
		else
			padType = (PadType)specialPadId;
		switch(padType)
		{
			case PadType.MULTI_TOUCH:
				multiTouchCountLabel.gameObject.SetActive(true);
				multiTouchCount = 2;
				multiTouchCountLabel.text = multiTouchCount.ToString();
				multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Reset();
				multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Play(true);
				break;
			case PadType.SLICE:
				// Set before FindPadClipName, whose SLICE case calls RotateToDirection, which
				// reads direction.
				direction = FindDirection();
				break;
			default:
				break;
		}
		
		FindPadClipName(padType, phase);
		status = PadStatus.IMPOSSIBLE_TOUCH_DELAY;
		live = true;
		
		// On defence the monster missile for this slot is launched with possibleTouchTime +
		// maxPrepareTime, 10.5 with Init's values; when starting paused it is paused and fired
		// again with 10.
		if(phaseType == Phase.DEFENCE)
		{
			screenPos = GameObject.FindWithTag("2DCamera").GetComponent<Camera>().WorldToScreenPoint(gameObject.transform.position);
			screenPos.z = 0;
			if(ingameManager == null)
			{
				ingameManager = GameObject.FindWithTag("IngameManager").GetComponent<IngameManager>();
			}
			ingameManager.monsterMoveManager.Fire(this, possibleTouchTime + maxPrepareTime);
			
			if(startStop == true)
			{
				ingameManager.monsterMoveManager.monsterMissileList[mIndex].GetComponent<MonsterMissile>().Pause();
				ingameManager.monsterMoveManager.Fire(this, possibleTouchTime);
			}
		}
		
		if(ingameManager.configSFX == true)
		{
			if(phase == Phase.DEFENCE)
				AudioSource.PlayClipAtPoint(defenceSpawnSound, ingameManager.transform.position, 0.2f);
			else
				AudioSource.PlayClipAtPoint(offenceSpawnSound, ingameManager.transform.position);
		}
	}
	
	/// <summary>
	/// Starts a pad with a given direction; unlike the other overload, there is no 0-to-NORMAL
	/// mapping and the multi-touch counter is not set up.
	/// </summary>
	public void Generation(Phase phase, int specialPadId, Direction dir, bool startStop)
	{
		Init();
		pause = startStop;		
		phaseType = phase;
		padType = (PadType)specialPadId;
		direction = dir;
		FindPadClipName(padType, phase);
		status = PadStatus.IMPOSSIBLE_TOUCH_DELAY;
		live = true;
		
		if(phaseType == Phase.DEFENCE)
		{
			screenPos = GameObject.FindWithTag("2DCamera").GetComponent<Camera>().WorldToScreenPoint(gameObject.transform.position);
			screenPos.z = 0;
			ingameManager.monsterMoveManager.Fire(this, possibleTouchTime + maxPrepareTime);
			
			
			if(startStop == true)
			{
				ingameManager.monsterMoveManager.monsterMissileList[mIndex].GetComponent<MonsterMissile>().Pause();
				ingameManager.monsterMoveManager.Fire(this, possibleTouchTime);
			}
		}
		
		if(ingameManager.configSFX == true)
		{
			if(phase == Phase.DEFENCE)
				AudioSource.PlayClipAtPoint(defenceSpawnSound, ingameManager.transform.position, 0.2f);
			else
				AudioSource.PlayClipAtPoint(offenceSpawnSound, ingameManager.transform.position);
		}
	}
	
	/// <summary>
	/// Each frame keeps the animator on the prepare clip and counts currentPrepareTime down; at
	/// zero or below the pad enters its touch window.
	/// </summary>
	void ProcessImpossibleTouchDelay()
	{
		if(currentPrepareTime > 0)
		{
			padAnimator.gameObject.SetActive(true);
			padAnimator.Play(playClipNamePtr);
			// 30 / 0.5 = 60 frames per second, so 30 clip frames span the prepare time.
			padAnimator.ClipFps = 30 / maxPrepareTime;
			currentPrepareTime -= Time.deltaTime;
		}
		else
		{
			status = PadStatus.POSSIBLE_TOUCH_DELAY;
			multiTouchCountLabel.text = multiTouchCount.ToString();
		}
	}
	
	/// <summary>
	/// Each unpaused frame moves the rings one step toward their end state; once the window runs
	/// out the pad closes through Init.
	/// </summary>
	void ProcessPossibleTouchDelay()
	{
		// Each step is the total change times deltaTime / possibleTouchTime: at 60 fps and 10 s
		// that is 600 steps, about 0.208 of scale (200 to 75), 0.6 degrees (one full turn) and
		// about 0.0017 of colour.
		float subScale = (PREPARE_START_SPRITE_SIZE - PREPARE_END_SPRITE_SIZE)/(possibleTouchTime/Time.deltaTime);
		float subRotate = 360/(possibleTouchTime/Time.deltaTime);
		float subColor = 1.0f/(possibleTouchTime/Time.deltaTime);
		
		if(currentAppearTime < 0)
		{
			
			// Random.Range(5, 9) yields 5 to 8, so one of four sprite variants is shown, with a
			// random spin.
			if(phaseType == Phase.DEFENCE)
			{
				timeOutEffect.GetComponent<UISprite>().spriteName = "15-1_EssenceMissileBreak_00"+Random.Range(5, 9).ToString();
				timeOutEffect.transform.Rotate(timeOutEffect.gameObject.transform.forward, Random.Range(0.0f, 360.0f));
				timeOutEffect.SetActive(true);
			}
			Init();
			return;
		}
		
		padAnimator.Play(playClipNameLoop);
		prepareStartSprite.gameObject.SetActive(true);
		prepareEndSprite.gameObject.SetActive(true);
		if(padType == PadType.MULTI_TOUCH)
		{
			multiTouchCountLabel.gameObject.SetActive(true);
		}
		// While paused the rings stay visible but frozen and currentAppearTime is not spent.
		if(pause == false)
		{
			prepareStartSprite.transform.localScale = new Vector3(prepareStartSprite.transform.localScale.x-subScale,
		                                                      prepareStartSprite.transform.localScale.y-subScale,
		                                                      prepareStartSprite.transform.localScale.z);
			prepareStartSprite.transform.Rotate(-gameObject.transform.forward, subRotate);
			prepareStartSprite.color = new Color(1, prepareStartSprite.color.g-subColor, 0, prepareStartSprite.color.a-subColor*0.5f);
			prepareEndSprite.color = new Color(1, prepareEndSprite.color.g-subColor, 0, prepareEndSprite.color.a+subColor);
		
			currentAppearTime -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Tap handler; SLICE pads and any status other than POSSIBLE_TOUCH_DELAY are ignored.
	/// </summary>
	public void Touched(float x, float y)
	{
		if(padType != PadType.SLICE && status == PadStatus.POSSIBLE_TOUCH_DELAY)
		{
			if(padType == PadType.MULTI_TOUCH)
			{
				// With the count at 2, the first tap drops it to 1 and only plays the break clip;
				// the next tap breaks the pad.
				if(multiTouchCount > 1)
				{
					multiTouchCount--;
					multiTouchCountLabel.text = multiTouchCount.ToString();
					multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Reset();
					multiTouchCountLabel.gameObject.GetComponent<TweenScale>().Play(true);
					BreakAnimation(playClipNameBreak);
				}
				else
					PadBreak();
			}
			else if(padType == PadType.NORMAL)
				PadBreak();
			
			if(phaseType == Phase.OFFENCE)
			{
				if(ingameManager.configSFX == true)
					AudioSource.PlayClipAtPoint(audioClipAttack[attackAudioIndex], transform.position);
			}
			else
			{
				if(ingameManager.configSFX == true)
					AudioSource.PlayClipAtPoint(audioClipDefence[defenceAudioIndex], transform.position);
			}
		}
	}
	/// <summary>
	/// Unlike Touched, the sound plays before PadBreak, so it uses the index left by the previous
	/// break.
	/// </summary>
	public void Sliced()
	{
		if(status == PadStatus.POSSIBLE_TOUCH_DELAY)
		{
			if(phaseType == Phase.OFFENCE)
			{
				if(ingameManager.configSFX == true)
					AudioSource.PlayClipAtPoint(audioClipAttack[attackAudioIndex], transform.position);
			}
			else
			{
				if(ingameManager.configSFX == true)
					AudioSource.PlayClipAtPoint(audioClipDefence[defenceAudioIndex], transform.position);
			}
			PadBreak();
		}
	}
	
	/// <summary>
	/// The angle to the +x axis runs 0 to 180 degrees and cannot tell up from down, so the rounded
	/// start-minus-end y decides that. A start of (100, 100) and end of (105, 200) gives y = -100
	/// and about 87 degrees, passing UP.
	/// </summary>
	bool DirectionCheck()
	{
		var result = false;
		int x = Mathf.RoundToInt(startPosition.x - endPosition.x);
		int y = Mathf.RoundToInt(startPosition.y - endPosition.y);
	
		Vector3 baseVector = new Vector3(1, 0, 0);
		Vector3 checkVector = new Vector3(endPosition.x - startPosition.x, endPosition.y - startPosition.y, 0);
		
		
		float angle = Vector3.Angle(baseVector, checkVector);
		
		switch(direction)
		{
			case Direction.UP:
				if(y < 20 && angle > 45 && angle < 135)
					result = true;
				break;
			case Direction.DOWN:
				if(y > 20 && angle > 45 && angle < 135)
					result = true;
				break;
			case Direction.LEFT:
				if(x > 20 && angle > 135)
					result = true;
				break;
			case Direction.RIGHT:
				if(x < 30 && angle < 45)
					result = true;
				break;
		}
		return result;
		
	}
	
	/// <summary>
	/// Any phase other than OFFENCE gets the blue clips; SLICE pads also get rotated and share
	/// their phase's break clip.
	/// </summary>
	void FindPadClipName(PadType padType, Phase phase)
	{
		if(phase == Phase.OFFENCE)
		{
			switch(padType)
			{
			case PadType.NORMAL:
				playClipNamePtr = "FireWindPtr";
				playClipNameLoop = "FireWindLoop";
				playClipNameBreak = "FireWindBreak";
				break;
			case PadType.SLICE:
				RotateToDirection();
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
			switch(padType)
			{
			case PadType.NORMAL:
				playClipNamePtr = "BlueShieldPtr";
				playClipNameLoop = "BlueShieldLoop";
				playClipNameBreak = "BlueShieldBreak";
				break;
			case PadType.SLICE:
				RotateToDirection();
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
	}
	
	/// <summary>
	/// Random.Range(1, 5) on integers gives 1 to 4, one per direction.
	/// </summary>
	Direction FindDirection()
	{
		Direction result = Direction.LEFT;
		var rand = Random.Range(1, 5);
		switch(rand)
		{
			case 1:
				result = Direction.UP;
				break;
			case 2:
				result = Direction.LEFT;
				break;
			case 3:
				result = Direction.DOWN;
				break;
			case 4:
				result = Direction.RIGHT;
				break;
		}
		return result;
	}
	
	/// <summary>
	/// LEFT keeps the rotation Init set.
	/// </summary>
	void RotateToDirection()
	{
		switch(this.direction)
		{
			case Direction.UP:
				padAnimator.transform.localRotation = Quaternion.Euler(0, 0, -90);
				break;
			case Direction.DOWN:
				padAnimator.transform.localRotation = Quaternion.Euler(0, 0, 90);
				break;
			case Direction.RIGHT:
				padAnimator.transform.localRotation = Quaternion.Euler(0, 0, 180);
				break;
			case Direction.LEFT:
				break;
		}
	}
	
	/// <summary>
	/// Adds one combo; offence adds one skill point, defence deals 600 to 899 tutorial damage,
	/// flags the HP bar and adds two. Then clears or fires the missile at mIndex, plays the break
	/// clip, counts the clear and calls Init.
	/// </summary>
	void PadBreak()
	{
		multiTouchCountLabel.gameObject.SetActive(false);
		prepareStartSprite.gameObject.SetActive(false);
		prepareEndSprite.gameObject.SetActive(false);
		ingameManager.AddComboCount(1);
		
		if(phaseType == Phase.OFFENCE)
		{
			ingameManager.AddSkillCount(1);
		}
		else
		{
			ingameManager.TutorialDamageToPlayer(Random.Range(600, 900));
			ingameManager.playerHpBarHighLight.Warning();
			ingameManager.AddSkillCount(2);
		}
		
		
		// Combos 1 to 7 use clips 0 to 6; later, (combo - 7) % 7 below 4 takes the last clip,
		// otherwise a random one of 0 to 6. Combo 8 gives 1 (last), 11 gives 4 (random), 14 gives
		// 0 (last).
		if(ingameManager.configSFX == true)
		{
			if(ingameManager.GetComboCount() < 8)
			{
				if(phaseType == Phase.OFFENCE)
					attackAudioIndex = ingameManager.GetComboCount()-1;
				else
					defenceAudioIndex = ingameManager.GetComboCount()-1;
			}
			else if((ingameManager.GetComboCount()-7)%7 < 4)
			{
				if(phaseType == Phase.OFFENCE)
					attackAudioIndex = audioClipAttack.Count-1;
				else
					defenceAudioIndex = audioClipDefence.Count-1;
			}
			else
			{
				if(phaseType == Phase.OFFENCE)
					attackAudioIndex = Random.Range(0, 7);
				else
					defenceAudioIndex = Random.Range(0, 7);
			}
		}
		
		if(phaseType == Phase.DEFENCE)
		{
			ingameManager.monsterMoveManager.PadClear(mIndex);
		}
		else
		{
			ingameManager.monsterMoveManager.playerMissileList[mIndex].GetComponent<PlayerMissile>().FireFromPadPositionTutorial(screenPos);
			
		}
		BreakAnimation(playClipNameBreak);
		
		ingameManager.tutorialObject.GetComponent<Zenrilin.Ingame.CombatTutorial>().AddPadClearCount();
		// Init sets status to NONE, so further taps and slices are ignored until the next
		// Generation.
		Init();
	}
	/// <summary>
	/// If the break animator is already showing, it jumps to frame 1 instead of restarting;
	/// BreakAnimationEnd hides it when a clip completes.
	/// </summary>
	public void BreakAnimation(string clipname)
	{
		if(padBreakAnimator.activeSelf == false)
		{
			padBreakAnimator.GetComponent<tk2dSpriteAnimator>().Play(clipname);
			padBreakAnimator.SetActive(true);
			padBreakAnimator.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = BreakAnimationEnd;
		}
		else
		{
			padBreakAnimator.GetComponent<tk2dSpriteAnimator>().SetFrame(1);
		}
	}
	
	public void BreakAnimationEnd(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
	{
		padBreakAnimator.SetActive(false);
	}
	
	public void TimeOutEffectEnd()
	{
		timeOutEffect.SetActive(false);
	}
	
	/// <summary>
	/// True from Generation until Init, which both break and time-out call.
	/// </summary>
	public bool IsLive()
	{
		return live;
	}
	/// <summary>
	/// Lets the touch countdown run again and resumes the monster missile in this pad's slot.
	/// </summary>
	public void Resume()
	{
		pause = false;
		ingameManager.monsterMoveManager.FireResume(mIndex);
	}
}
