/*
 * Moves a monster object through a per-frame state machine and also handles its shake effect,
 * missile pools, captured-baby markers and essence scaling. Start builds the waypoint index lists
 * and waits for the combat manager to provide monster2D. It then spawns two baby objects and a
 * following gem, and pre-creates 24 missiles, break animators and player missiles. Update does
 * nothing until FirstMonsterPop sets popMonster; after that it calls WayPointMove on every frame
 * that is not paused, which moves the transform toward the waypoint chosen by monsterState. Other
 * components drive the state through ChangeState, Rage or monsterState directly, and ReStart puts
 * the fields and indexes back for a new round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;

public class MonsterMoveManager : MonoBehaviour
{
	/// <summary>
	/// Each value picks a branch in WayPointMove; NEXT_WAIT has no branch, so the monster stands
	/// still, and while the state is NONE Update never calls WayPointMove.
	/// </summary>
	public enum MonsterState
	{
		NOMAL = 0,
		FAST = 1,
		SLOW = 2,
		DEAD = 3,
		CATCH = 4,
		NONE = 5,
		MOVE_CENTER = 6,
		NEXT_WAIT = 7,
		LAST_MONSTER_DEAD = 8,
		PLAYER_FAIL = 9
	}

	public CombatPlayManager ingameManager;

	public GameObject monster2D;

	public GameObject monsterTail;

	public GameObject monsterShadow;

	public GameObject damageEffectAnimator;

	/// <summary>
	/// Captured in Start and restored by ReStart, because LAST_MONSTER_DEAD and MonsterForcedKill
	/// enlarge the effect 1.5 times on x and y.
	/// </summary>
	private Vector3 originDamageEffectScale;

	/// <summary>
	/// Targets of all movement; index 0 is the goal for DEAD, MOVE_CENTER and LAST_MONSTER_DEAD,
	/// and the dest lists hold indices up to 8, so nine entries are needed.
	/// </summary>
	public List<GameObject> wayPoint;

	/// <summary>
	/// Start fills it with waypoint indices 0, 3, 4, 5 and 6; NOMAL jumps to a random entry, while
	/// FAST (1 to 4) and SLOW (5 to 8) cycle in order.
	/// </summary>
	public List<int> destListNomal;

	public List<int> destListFast;

	public List<int> destListSlow;

	public List<GameObject> destListDead;

	public float moveSpeed;

	/// <summary>
	/// Positions within the dest lists, not waypoint indices; ReStart sets all three back to zero.
	/// </summary>
	private int nomalIndex;

	private int fastIndex;

	private int slowIndex;

	/// <summary>
	/// Starts as NONE, so the monster stays put until popMonster is set.
	/// </summary>
	public MonsterState monsterState = MonsterState.NONE;

	public bool popMonster;

	public bool pause;

	public bool lastMonsterEffectPlayed;

	/// <summary>
	/// Rage(true) restarts this tween; Rage(false) disables it and snaps the object back to its
	/// from scale.
	/// </summary>
	public TweenScale rageTweening;

	public int uniqueType;

	/// <summary>
	/// Start adds two baby instances; deadMonsterIndex counts how many have been shown, and ReStart
	/// hides them again.
	/// </summary>
	public List<GameObject> beforeDeadMonsters;

	public GameObject followingGem;

	private int deadMonsterIndex;

	public float nomalSpeed = 1f;

	public float fastSpeed = 3f;

	public float slowSpeed = 0.5f;

	private Vector3 originMonsterScale;

	private Vector3 originPosition;

	private Quaternion originRotation;

	/// <summary>
	/// Shaking sets decay to 0.001 and intensity to 0.015, so LateUpdate jitters for roughly
	/// fifteen frames before intensity reaches zero.
	/// </summary>
	public float decay;

	public float intensity;

	public ParticleSystem healParticle;

	private Vector3 startPos;

	/// <summary>
	/// Holds the last factor given to IncreaseScale; DecreaseScale lowers it by one and rescales
	/// from it.
	/// </summary>
	private int scaleLevel;

	private Vector3 originTweenScaleFrom;

	private Vector3 originTweenScaleTo;

	public GameObject monsterMissile;

	public GameObject playerMissile;

	public GameObject missileBreakAniamtor;

	public List<GameObject> monsterMissileList;

	public List<GameObject> missileWayPoint;

	/// <summary>
	/// Next missileWayPoint slot given to a missile; Fire wraps it back to zero at
	/// missileWayPoint.Count.
	/// </summary>
	public int mWayPointIndex;

	public List<GameObject> missileBreakAnimators;

	public List<GameObject> playerMissileList;

	/// <summary>
	/// Start runs as a coroutine so it can wait frames until the combat manager has created
	/// monster2D, because everything below reads from it.
	/// </summary>
	private IEnumerator Start()
	{
		destListNomal = new List<int>();
		destListFast = new List<int>();
		destListSlow = new List<int>();
		destListNomal.Add(0);
		destListNomal.Add(3);
		destListNomal.Add(4);
		destListNomal.Add(5);
		destListNomal.Add(6);
		destListFast.Add(1);
		destListFast.Add(2);
		destListFast.Add(3);
		destListFast.Add(4);
		destListSlow.Add(5);
		destListSlow.Add(6);
		destListSlow.Add(7);
		destListSlow.Add(8);
		// Only these two manager kinds supply monster2D, babies and the gem; with other managers,
		// Fire launches missiles from this transform instead.
		if (ingameManager is IngameManager || ingameManager is EssenceDungeonManager)
		{
			while (ingameManager.monster2D == null)
			{
				yield return null;
			}
			Debug.Log(ingameManager.monster2D);
			monster2D = ingameManager.monster2D;
			monsterTail = monster2D.transform.FindChild("TailAnimation").gameObject;
			beforeDeadMonsters.Add(NGUITools.AddChild(base.transform.parent.gameObject, ingameManager.babyMonsterPrefab));
			beforeDeadMonsters.Add(NGUITools.AddChild(base.transform.parent.gameObject, ingameManager.babyMonsterPrefab));
			foreach (GameObject beforeDeadMonster in beforeDeadMonsters)
			{
				beforeDeadMonster.transform.rotation = monster2D.transform.rotation;
			}
			// The first baby gets xVal 0.05 and yVal 0.15; the second keeps the prefab values.
			beforeDeadMonsters[0].GetComponent<MonsterBaby>().xVal = 0.05f;
			beforeDeadMonsters[0].GetComponent<MonsterBaby>().yVal = 0.15f;
			if (ingameManager is IngameManager)
			{
				GameObject gameObject = (GameObject)Resources.Load("Ingame/FollowingGem", typeof(GameObject));
				followingGem = NGUITools.AddChild(base.transform.parent.gameObject, gameObject);
				followingGem.transform.rotation = monster2D.transform.rotation;
				followingGem.SetActive(true);
			}
			originMonsterScale = monster2D.transform.localScale;
		}
		// Fire, FireResume and PadClear index these pools with a pad's mIndex, so that index must
		// stay between 0 and 23.
		for (int i = 0; i < 24; i++)
		{
			monsterMissileList.Add((GameObject)Object.Instantiate(monsterMissile));
			missileBreakAnimators.Add((GameObject)Object.Instantiate(missileBreakAniamtor));
			missileBreakAnimators[i].transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
			playerMissileList.Add((GameObject)Object.Instantiate(playerMissile));
		}
		startPos = base.transform.position;
		originDamageEffectScale = damageEffectAnimator.transform.localScale;
		// IncreaseScale and DecreaseScale multiply these base tween values, so the values are only
		// set when this essence-dungeon branch has run.
		if (ingameManager is EssenceDungeonManager)
		{
			originTweenScaleFrom = monster2D.GetComponent<TweenScale>().from;
			originTweenScaleTo = monster2D.GetComponent<TweenScale>().to;
		}
	}

	private void Update()
	{
		// While the state is NONE, the only way out is MOVE_CENTER once popMonster is set; pause
		// freezes every other state.
		if (monsterState == MonsterState.NONE)
		{
			if (popMonster)
			{
				monsterState = MonsterState.MOVE_CENTER;
			}
		}
		else if (!pause)
		{
			WayPointMove();
		}
	}

	/// <summary>
	/// Runs after Update's Translate and overwrites the position with originPosition plus jitter,
	/// so waypoint movement has no effect while a shake lasts.
	/// </summary>
	private void LateUpdate()
	{
		if (intensity > 0f)
		{
			base.transform.position = originPosition + Random.insideUnitSphere * intensity;
			// Each quaternion component is shifted by up to 0.2 times intensity, which is ±0.003
			// on the first frame.
			base.transform.rotation = new Quaternion(originRotation.x + Random.Range(0f - intensity, intensity) * 0.2f, originRotation.y + Random.Range(0f - intensity, intensity) * 0.2f, originRotation.z + Random.Range(0f - intensity, intensity) * 0.2f, originRotation.w + Random.Range(0f - intensity, intensity) * 0.2f);
			intensity -= decay;
		}
	}

	/// <summary>
	/// Each branch moves by the remaining gap times smoothDeltaTime times the speed, which is an
	/// easing approach: at 60 fps and speed 1, about 1/60 of the gap is covered per frame. That is
	/// why arrival is a distance threshold and not an exact match.
	/// </summary>
	private void WayPointMove()
	{
		switch (monsterState)
		{
		case MonsterState.NOMAL:
			base.transform.Translate((wayPoint[destListNomal[nomalIndex]].transform.position - base.transform.position) * Time.smoothDeltaTime * nomalSpeed);
			if (Vector3.Distance(base.transform.position, wayPoint[destListNomal[nomalIndex]].transform.position) <= 0.05f)
			{
				// The random pick can return the same entry, and then the next frame picks again
				// because the monster is already within range.
				nomalIndex = Random.Range(0, destListNomal.Count);
			}
			break;
		case MonsterState.FAST:
			base.transform.Translate((wayPoint[destListFast[fastIndex]].transform.position - base.transform.position) * Time.smoothDeltaTime * fastSpeed);
			if (Vector3.Distance(base.transform.position, wayPoint[destListFast[fastIndex]].transform.position) <= 0.1f)
			{
				// FAST visits waypoints 1, 2, 3, 4 and then wraps back to 1.
				fastIndex++;
				if (fastIndex > destListFast.Count - 1)
				{
					fastIndex = 0;
				}
			}
			break;
		case MonsterState.SLOW:
			base.transform.Translate((wayPoint[destListSlow[slowIndex]].transform.position - base.transform.position) * Time.smoothDeltaTime * slowSpeed);
			if (Vector3.Distance(base.transform.position, wayPoint[destListSlow[slowIndex]].transform.position) <= 0.1f)
			{
				slowIndex++;
				if (slowIndex > destListSlow.Count - 1)
				{
					slowIndex = 0;
				}
			}
			break;
		case MonsterState.DEAD:
			base.transform.Translate((wayPoint[0].transform.position - base.transform.position) * Time.smoothDeltaTime * nomalSpeed);
			if (Vector3.Distance(base.transform.position, wayPoint[0].transform.position) <= 0.05f)
			{
				// On reaching waypoint 0 while DEAD, the launcher spawns the next monster with the
				// stored uniqueType; uniqueType is then cleared and the state parks in NEXT_WAIT.
				ingameManager.monsterLauncher.NewMonsterPop(uniqueType);
				uniqueType = 0;
				ingameManager.isDeadMonster = true;
				monsterState = MonsterState.NEXT_WAIT;
			}
			break;
		// A one-frame state: it shows the next baby and returns to NOMAL at once. ChangeState has
		// no case that sets it.
		case MonsterState.CATCH:
			beforeDeadMonsters[deadMonsterIndex].SetActive(true);
			deadMonsterIndex++;
			monsterState = MonsterState.NOMAL;
			break;
		case MonsterState.MOVE_CENTER:
			// The arrival check uses the current NOMAL target, but movement heads for waypoint 0;
			// after ReStart both are waypoint 0, because nomalIndex is 0 and destListNomal starts
			// with 0.
			if (Vector3.Distance(base.transform.position, wayPoint[destListNomal[nomalIndex]].transform.position) <= 0.4f)
			{
				ingameManager.isMonsterPop = true;
				if (ingameManager is IngameManager)
				{
					monsterState = MonsterState.NOMAL;
					return;
				}
				// Outside IngameManager the monster waits here, setting isMonsterPop every frame,
				// until monsterPopupCount exceeds 9.
				if (ingameManager.monsterPopupCount > 9)
				{
					monsterState = MonsterState.NOMAL;
					return;
				}
			}
			else
			{
				base.transform.Translate((wayPoint[0].transform.position - base.transform.position) * Time.smoothDeltaTime * nomalSpeed);
			}
			break;
		case MonsterState.LAST_MONSTER_DEAD:
			base.transform.Translate((wayPoint[0].transform.position - base.transform.position) * Time.smoothDeltaTime * nomalSpeed);
			// lastMonsterEffectPlayed makes the burst and hiding run once, while the translation
			// toward waypoint 0 continues; ReStart clears the flag.
			if (!lastMonsterEffectPlayed && Vector3.Distance(base.transform.position, wayPoint[0].transform.position) <= 0.05f)
			{
				damageEffectAnimator.transform.localScale = new Vector3(damageEffectAnimator.transform.localScale.x * 1.5f, damageEffectAnimator.transform.localScale.y * 1.5f, 1f);
				damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
				damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
				damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().ClipFps = 10f;
				ingameManager.bgSpeed = 1f;
				ingameManager.monster2D.SetActive(false);
				monsterShadow.SetActive(false);
				monsterTail.SetActive(false);
				foreach (GameObject beforeDeadMonster in beforeDeadMonsters)
				{
					beforeDeadMonster.SetActive(false);
				}
				lastMonsterEffectPlayed = true;
				if (ingameManager.configSFX)
				{
					AudioSource.PlayClipAtPoint(ingameManager.audioClipMonsterHit, ingameManager.transform.position);
					if (ingameManager is EssenceDungeonManager)
					{
						AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/se_pad_critical_A"), base.transform.position);
					}
				}
			}
			break;
		case MonsterState.PLAYER_FAIL:
			// Returns to the spawn position at slowSpeed, then waits in NEXT_WAIT.
			base.transform.Translate((startPos - base.transform.position) * Time.smoothDeltaTime * slowSpeed);
			if (Vector3.Distance(base.transform.position, startPos) <= 0.4f)
			{
				monsterState = MonsterState.NEXT_WAIT;
			}
			break;
		}
	}

	/// <summary>
	/// Maps a state name to a state; any other string, including "CATCH" and "NONE", leaves the
	/// state unchanged.
	/// </summary>
	public void ChangeState(string val)
	{
		switch (val)
		{
		case "NOMAL":
			monsterState = MonsterState.NOMAL;
			break;
		case "FAST":
			monsterState = MonsterState.FAST;
			break;
		case "SLOW":
			monsterState = MonsterState.SLOW;
			break;
		case "DEAD":
			monsterState = MonsterState.DEAD;
			break;
		case "MOVE_CENTER":
			monsterState = MonsterState.MOVE_CENTER;
			break;
		case "PLAYER_FAIL":
			monsterState = MonsterState.PLAYER_FAIL;
			break;
		}
	}

	public void Shaking()
	{
		// Stores the pose LateUpdate jitters around; calling this again mid-shake uses the current
		// jittered pose as the new centre.
		originPosition = base.transform.position;
		originRotation = base.transform.rotation;
		intensity = 0.015f;
		decay = 0.001f;
	}

	/// <summary>
	/// Reveals the next baby, tinted for uniqueType 1 or 2; other types keep the current colours,
	/// which ReStart resets to white. Calls made after both babies are shown do nothing.
	/// </summary>
	public void CatchMonsterActive(int uniqueType)
	{
		if (deadMonsterIndex < beforeDeadMonsters.Count)
		{
			if (uniqueType == 1)
			{
				beforeDeadMonsters[deadMonsterIndex].transform.FindChild("BabyAnimator").GetComponent<tk2dSprite>().color = new Color(1f, 0.8862745f, 0.23529412f, 1f);
				beforeDeadMonsters[deadMonsterIndex].transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(1f, 0.8509804f, 0f, 1f);
			}
			else if (uniqueType == 2)
			{
				beforeDeadMonsters[deadMonsterIndex].transform.FindChild("BabyAnimator").GetComponent<tk2dSprite>().color = new Color(0.52156866f, 1f, 0.9411765f, 1f);
				beforeDeadMonsters[deadMonsterIndex].transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(0f, 1f, 0.8784314f, 1f);
			}
			beforeDeadMonsters[deadMonsterIndex].SetActive(true);
			deadMonsterIndex++;
		}
	}

	/// <summary>
	/// Rage(true) also forces FAST; Rage(false) only stops the tween and resets the scale, leaving
	/// the state as it is.
	/// </summary>
	public void Rage(bool val)
	{
		if (val)
		{
			rageTweening.Reset();
			rageTweening.Play(true);
			monsterState = MonsterState.FAST;
		}
		else
		{
			rageTweening.enabled = false;
			base.gameObject.transform.localScale = rageTweening.from;
		}
	}

	public void Heal()
	{
		healParticle.Play();
	}

	/// <summary>
	/// Plays the same burst and hiding as LAST_MONSTER_DEAD, but at once; it does not change the
	/// state, ClipFps, bgSpeed or lastMonsterEffectPlayed.
	/// </summary>
	public void MonsterForcedKill()
	{
		damageEffectAnimator.transform.localScale = new Vector3(damageEffectAnimator.transform.localScale.x * 1.5f, damageEffectAnimator.transform.localScale.y * 1.5f, 1f);
		damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().Play("EssenceMissileBreak");
		damageEffectAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
		ingameManager.monster2D.SetActive(false);
		monsterShadow.SetActive(false);
		monsterTail.SetActive(false);
		foreach (GameObject beforeDeadMonster in beforeDeadMonsters)
		{
			beforeDeadMonster.SetActive(false);
		}
		if (ingameManager.configSFX)
		{
			AudioSource.PlayClipAtPoint(ingameManager.audioClipMonsterHit, ingameManager.transform.position);
		}
	}

	public void Fire(object pad, float destTime)
	{
		int mIndex;
		// Any pad that is not a TutorialPad is cast to Pad, so other types throw
		// InvalidCastException.
		if (pad is TutorialPad)
		{
			TutorialPad tutorialPad = (TutorialPad)pad;
			mIndex = tutorialPad.mIndex;
		}
		else
		{
			Pad pad2 = (Pad)pad;
			mIndex = pad2.mIndex;
		}
		if (ingameManager is IngameManager || ingameManager is EssenceDungeonManager)
		{
			monsterMissileList[mIndex].transform.position = ingameManager.monster2D.transform.position;
		}
		else
		{
			monsterMissileList[mIndex].transform.position = base.gameObject.transform.position;
		}
		// The missile gets its path slot and timing; slots are handed out in turn, so with three
		// way points the order is 0, 1, 2, 0.
		monsterMissileList[mIndex].GetComponent<MonsterMissile>().SetTargetScreenPos(mWayPointIndex, pad, destTime);
		mWayPointIndex++;
		if (mWayPointIndex == missileWayPoint.Count)
		{
			mWayPointIndex = 0;
		}
		if (ingameManager is EssenceDungeonManager)
		{
			// In the essence dungeon the attack animation plays only when playLevel % 10 is 9, for
			// example on levels 9, 19 and 29.
			if (ingameManager.playLevel % 10 == 9)
			{
				ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("attack", 0);
				// Delegate equality compares target and method, so the handler is assigned only
				// when it is not already the sole callback; assigning it replaces any other
				// callback.
				if (ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted != new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(AttackAnimationEnd))
				{
					ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = AttackAnimationEnd;
				}
			}
		}
		else if (ingameManager is IngameManager)
		{
			ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("attack", 0);
			if (ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted != new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(AttackAnimationEnd))
			{
				ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = AttackAnimationEnd;
			}
		}
	}

	public void FireResume(int index)
	{
		monsterMissileList[index].GetComponent<MonsterMissile>().Resume();
	}

	/// <summary>
	/// Uses the same index in both pools, so the break animation appears where that missile
	/// currently is before the missile is reset.
	/// </summary>
	public void PadClear(int index)
	{
		missileBreakAnimators[index].transform.position = monsterMissileList[index].transform.position;
		missileBreakAnimators[index].GetComponent<MissileBreakAnimator>().Play();
		monsterMissileList[index].GetComponent<MonsterMissile>().Reset();
	}

	public void AttackPlay()
	{
		ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("attack", 0);
		if (ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted != new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(AttackAnimationEnd))
		{
			ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = AttackAnimationEnd;
		}
	}

	/// <summary>
	/// Unhooks itself first, so later clips finishing do not call it again. It then loops
	/// "attackMove" during DEFENCE and "move" otherwise; without combatStat, the tutorial phase
	/// decides, and SLOW gives "move".
	/// </summary>
	public void AttackAnimationEnd(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
	{
		ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
		ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().Stop();
		if (ingameManager.combatStat != null)
		{
			if (ingameManager.combatStat.GetCurrentPhase() != Phase.DEFENCE)
			{
				ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().Play("move");
			}
			else
			{
				ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().Play("attackMove");
			}
		}
		else if (ingameManager.tutorialObject.GetComponent<CombatTutorial>().tutorialPhase == Phase.SLOW)
		{
			ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().Play("move");
		}
		else
		{
			ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().Play("attackMove");
		}
	}

	public void FirstMonsterPop()
	{
		popMonster = true;
	}

	/// <summary>
	/// Puts the monster back at startPos in NONE, moves the babies to waypoint 0 hidden and white,
	/// and zeroes every index, so FirstMonsterPop must be called again to start moving.
	/// </summary>
	public void ReStart()
	{
		monsterState = MonsterState.NONE;
		monster2D.transform.localScale = originMonsterScale;
		base.gameObject.transform.position = startPos;
		popMonster = false;
		pause = false;
		lastMonsterEffectPlayed = false;
		uniqueType = 0;
		scaleLevel = 0;
		monsterTail.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
		monsterTail.SetActive(true);
		damageEffectAnimator.transform.localScale = originDamageEffectScale;
		foreach (GameObject beforeDeadMonster in beforeDeadMonsters)
		{
			beforeDeadMonster.transform.position = wayPoint[0].transform.position;
			beforeDeadMonster.transform.FindChild("BabyAnimator").GetComponent<tk2dSpriteAnimator>().Play("stunStart");
			beforeDeadMonster.transform.FindChild("BabyAnimator").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
			beforeDeadMonster.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
			beforeDeadMonster.SetActive(false);
		}
		deadMonsterIndex = 0;
		mWayPointIndex = 0;
		nomalIndex = 0;
		fastIndex = 0;
		slowIndex = 0;
	}

	public void IncreaseScale(int scaleFactor)
	{
		// Width grows by 10% and height by 12% per factor; factor 2 gives 1.2 times the original
		// width and 1.24 times the height.
		monster2D.transform.localScale = new Vector3(originMonsterScale.x * (1f + 0.1f * (float)scaleFactor), originMonsterScale.y * (1f + 0.12f * (float)scaleFactor), originMonsterScale.z);
		monster2D.GetComponent<TweenScale>().from = new Vector3(originTweenScaleFrom.x * (1f + 0.1f * (float)scaleFactor), originTweenScaleFrom.y * (1f + 0.12f * (float)scaleFactor), 1f);
		monster2D.GetComponent<TweenScale>().to = new Vector3(originTweenScaleTo.x * (1f + 0.1f * (float)scaleFactor), originTweenScaleTo.y * (1f + 0.12f * (float)scaleFactor), 1f);
		// Only the first call, while the tail is still visible, swaps the tail for the particle
		// and enables the breathing tween.
		if (monsterTail.activeSelf)
		{
			monsterTail.SetActive(false);
			ingameManager.monsterTailParticle.gameObject.SetActive(true);
			monster2D.GetComponent<TweenScale>().enabled = true;
		}
		scaleLevel = scaleFactor;
		monster2D.GetComponentInChildren<tk2dSpriteAnimator>().Play("essenseMove");
	}

	/// <summary>
	/// Going down from level 2 restores the tail and the "move" clip. From 2 to 1, the local scale
	/// becomes 1.1 times the original width and 1.12 times the height, and the tween endpoints
	/// become 1.1 times on both axes.
	/// </summary>
	public void DecreaseScale()
	{
		if (scaleLevel == 2)
		{
			monster2D.GetComponent<tk2dSpriteAnimator>().Play("move");
			monsterTail.SetActive(true);
			ingameManager.monsterTailParticle.gameObject.SetActive(false);
			monster2D.GetComponent<TweenScale>().enabled = false;
		}
		scaleLevel--;
		monster2D.transform.localScale = new Vector3(originMonsterScale.x * (1f + 0.1f * (float)scaleLevel), originMonsterScale.y * (1f + 0.12f * (float)scaleLevel), originMonsterScale.z);
		monster2D.GetComponent<TweenScale>().from = new Vector3(originTweenScaleFrom.x * (1f + 0.1f * (float)scaleLevel), originTweenScaleFrom.y * (1f + 0.1f * (float)scaleLevel), 1f);
		monster2D.GetComponent<TweenScale>().to = new Vector3(originTweenScaleTo.x * (1f + 0.1f * (float)scaleLevel), originTweenScaleTo.y * (1f + 0.1f * (float)scaleLevel), 1f);
	}
}
