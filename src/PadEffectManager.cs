/*
 * Pools the visual and sound effects shown on the combat pads. Init loads the prefabs and clips,
 * then builds fixed pools of children under this object: 48 particle systems and 24 of every other
 * effect. It must run before any Show call, because every list is null until then. Show methods
 * pick a slot either by the pad index they are given or by a ring counter that wraps at 24, then
 * position and activate it. Update runs down two cooldowns that keep the miss and bad voice clips
 * from replaying within five seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PadEffectManager : MonoBehaviour
{
	private GameObject breakAniPrefab;

	private GameObject touchMasterPrefab;

	private GameObject bloodSuckingAniPrefab;

	private GameObject timeOutEffectPrefab;

	private GameObject missSpritePrefab;

	private GameObject criticalSpritePrefab;

	private GameObject counterSpritePrefab;

	private GameObject guardSpritePrefab;

	private GameObject touchPointPrefab;

	private GameObject padParticleEffectPrefab;

	private GameObject padComboEffectPrefab;

	private CombatPlayManager gameManager;

	/// <summary>
	/// Indexed by pad index in ShowBreak. An entry stays active while its clip plays, and
	/// BreakAnimationEnd deactivates it.
	/// </summary>
	private List<GameObject> padBreakAnimator;

	private List<GameObject> touchMasterSkillAnimator;

	private List<GameObject> padBloodSuckingSkillAnimator;

	private List<GameObject> timeOutEffect;

	private List<UISprite> missTouchLabel;

	private List<UISprite> criticalTextSprite;

	private List<UISprite> counterTextSprite;

	private List<UISprite> guardTextSprite;

	private List<GameObject> touchPoint;

	private List<ParticleSystem> padParticleEffect;

	private List<PadComboEffect> padComboEffect;

	/// <summary>
	/// Ring counters for the rotating pools. Each starts at 0 and is incremented before use, so the
	/// first call gets slot 1 and the 24th call wraps back to slot 0.
	/// </summary>
	private int comboEffectIndex;

	private int badIndex;

	private int guardIndex;

	private int touchMasterIndex;

	private int touchPointIndex;

	/// <summary>
	/// Cooldown in seconds, copied into missSoundTime each time the miss voice plays.
	/// </summary>
	private readonly float MISS_SOUND_LIMIT = 5f;

	private readonly float BAD_SOUND_LIMIT = 5f;

	/// <summary>
	/// Counted down in Update. A voice clip plays only while its timer is zero or below, and the
	/// timer may end slightly negative.
	/// </summary>
	private float missSoundTime;

	private float badSoundTime;

	private AudioClip missSound;

	private AudioClip badSound;

	public PadEffectManager()
	{
	}

	private void Update()
	{
		if (this.missSoundTime > 0f)
		{
			this.missSoundTime -= Time.deltaTime;
		}
		if (this.badSoundTime > 0f)
		{
			this.badSoundTime -= Time.deltaTime;
		}
	}

	/// <summary>
	/// The manager is stored first because the two skill prefabs are loaded through its
	/// bundleSkill. Pools indexed by pad hold 24 entries, so callers must pass indexes 0 to 23.
	/// </summary>
	public void Init(CombatPlayManager manager)
	{
		this.gameManager = manager;
		this.breakAniPrefab = (GameObject)Resources.Load("Ingame/Prefab/PadBreakAnimator", typeof(GameObject));
		this.touchMasterPrefab = (GameObject)this.gameManager.bundleSkill.Load("TouchMaster", typeof(GameObject));
		this.bloodSuckingAniPrefab = (GameObject)this.gameManager.bundleSkill.Load("BloodSuckingAnimator", typeof(GameObject));
		this.timeOutEffectPrefab = (GameObject)Resources.Load("Ingame/TimeOutEffect", typeof(GameObject));
		this.missSpritePrefab = (GameObject)Resources.Load("Ingame/Prefab/MissTextSprite", typeof(GameObject));
		this.criticalSpritePrefab = (GameObject)Resources.Load("Ingame/Prefab/CriticalTextSprite", typeof(GameObject));
		this.counterSpritePrefab = (GameObject)Resources.Load("Ingame/Prefab/CounterTextSprite", typeof(GameObject));
		this.guardSpritePrefab = (GameObject)Resources.Load("Ingame/Prefab/GuardTextSprite", typeof(GameObject));
		this.touchPointPrefab = (GameObject)Resources.Load("Ingame/Prefab/TouchPointSprite", typeof(GameObject));
		this.padParticleEffectPrefab = (GameObject)Resources.Load("Ingame/Prefab/PadParticleEffect", typeof(GameObject));
		this.padComboEffectPrefab = (GameObject)Resources.Load("Ingame/Prefab/PadComboEffect", typeof(GameObject));
		this.missSound = (AudioClip)Resources.Load("Sound/Voice/voice_miss");
		this.badSound = (AudioClip)Resources.Load("Sound/Voice/voice_bad");
		this.padBreakAnimator = new List<GameObject>();
		this.touchMasterSkillAnimator = new List<GameObject>();
		this.padBloodSuckingSkillAnimator = new List<GameObject>();
		this.timeOutEffect = new List<GameObject>();
		this.missTouchLabel = new List<UISprite>();
		this.criticalTextSprite = new List<UISprite>();
		this.counterTextSprite = new List<UISprite>();
		this.guardTextSprite = new List<UISprite>();
		this.touchPoint = new List<GameObject>();
		this.padParticleEffect = new List<ParticleSystem>();
		this.padComboEffect = new List<PadComboEffect>();
		// The particle pool is built with 48 entries, but ShowBreak reaches it with the same index
		// as the 24-entry break pool.
		for (int i = 0; i < 48; i++)
		{
			this.padParticleEffect.Add(NGUITools.AddChild(base.gameObject, this.padParticleEffectPrefab).GetComponent<ParticleSystem>());
			this.padParticleEffect[i].transform.position = base.gameObject.transform.position;
			this.padParticleEffect[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < 24; j++)
		{
			this.padBreakAnimator.Add(NGUITools.AddChild(base.gameObject, this.breakAniPrefab));
			this.padBreakAnimator[j].transform.localScale = new Vector3(65f, 65f, 1f);
			this.padBreakAnimator[j].transform.position = base.gameObject.transform.position;
			this.padBreakAnimator[j].SetActive(false);
			this.padComboEffect.Add(NGUITools.AddChild(base.gameObject, this.padComboEffectPrefab).GetComponent<PadComboEffect>());
			this.padComboEffect[j].transform.position = base.gameObject.transform.position;
			this.padComboEffect[j].gameObject.SetActive(false);
			this.touchMasterSkillAnimator.Add(NGUITools.AddChild(base.gameObject, this.touchMasterPrefab));
			this.touchMasterSkillAnimator[j].transform.localScale = new Vector3(80f, 80f, 80f);
			this.touchMasterSkillAnimator[j].transform.position = base.gameObject.transform.position;
			// Translate uses the object's own axes here, pushing the animator 0.12 along its local
			// z after it is placed at the manager's position.
			this.touchMasterSkillAnimator[j].transform.Translate(new Vector3(0f, 0f, -0.12f));
			this.touchMasterSkillAnimator[j].SetActive(false);
			this.padBloodSuckingSkillAnimator.Add(NGUITools.AddChild(base.gameObject, this.bloodSuckingAniPrefab));
			this.padBloodSuckingSkillAnimator[j].transform.localScale = new Vector3(80f, 80f, 80f);
			this.padBloodSuckingSkillAnimator[j].transform.position = base.gameObject.transform.position;
			this.padBloodSuckingSkillAnimator[j].SetActive(false);
			this.timeOutEffect.Add(NGUITools.AddChild(base.gameObject, this.timeOutEffectPrefab));
			this.timeOutEffect[j].transform.localScale = new Vector3(250f, 250f, 1f);
			// Multiplying by zero makes the tween grow each time-out sprite from nothing to its
			// 250 by 250 scale.
			this.timeOutEffect[j].GetComponent<TweenScale>().from = this.timeOutEffect[j].gameObject.transform.localScale * 0f;
			this.timeOutEffect[j].GetComponent<TweenScale>().to = this.timeOutEffect[j].gameObject.transform.localScale;
			this.timeOutEffect[j].SetActive(false);
			// The text sprites and touch points are not deactivated here, so their starting
			// visibility comes from their prefabs.
			this.missTouchLabel.Add(NGUITools.AddChild(base.gameObject, this.missSpritePrefab).GetComponent<UISprite>());
			this.missTouchLabel[j].transform.position = base.gameObject.transform.position;
			this.criticalTextSprite.Add(NGUITools.AddChild(base.gameObject, this.criticalSpritePrefab).GetComponent<UISprite>());
			this.criticalTextSprite[j].transform.position = base.gameObject.transform.position;
			this.counterTextSprite.Add(NGUITools.AddChild(base.gameObject, this.counterSpritePrefab).GetComponent<UISprite>());
			this.counterTextSprite[j].transform.position = base.gameObject.transform.position;
			this.guardTextSprite.Add(NGUITools.AddChild(base.gameObject, this.guardSpritePrefab).GetComponent<UISprite>());
			this.guardTextSprite[j].transform.position = base.gameObject.transform.position;
			this.touchPoint.Add(NGUITools.AddChild(base.gameObject, this.touchPointPrefab));
			this.touchPoint[j].transform.localScale = new Vector3(60f, 60f, 1f);
		}
	}

	private int GetNextTouchPointIndex()
	{
		this.touchPointIndex++;
		if (this.touchPointIndex >= 24)
		{
			this.touchPointIndex = 0;
		}
		return this.touchPointIndex;
	}

	public void ShowTouchPoint(float x, float y)
	{
		// Only x and y come from the caller. Z is kept from the slot's current position so the
		// marker stays on its layer.
		int nextTouchPointIndex = this.GetNextTouchPointIndex();
		this.touchPoint[nextTouchPointIndex].transform.position = new Vector3(x, y, this.touchPoint[nextTouchPointIndex].transform.position.z);
		this.touchPoint[nextTouchPointIndex].gameObject.SetActive(true);
	}

	public void ShowGuard(float x, float y)
	{
		// The slot comes from the same ring counter that ShowBad advances. Guarded then plays the
		// guard sound and consumes a buff charge.
		int nextBadIndex = this.GetNextBadIndex();
		this.guardTextSprite[nextBadIndex].gameObject.transform.position = new Vector3(x, y, -0.7f);
		this.guardTextSprite[nextBadIndex].gameObject.SetActive(true);
		this.Guarded();
	}

	private int GetNextGuardIndex()
	{
		this.guardIndex++;
		if (this.guardIndex >= 24)
		{
			this.guardIndex = 0;
		}
		return this.guardIndex;
	}

	/// <summary>
	/// Plays the skill sound only when the manager's configSFX is set. It then triggers both
	/// invincibility warnings and spends one charge of the first item whose icon is
	/// "buffSkill_icon_3" and which still has charges.
	/// </summary>
	public void Guarded()
	{
		if (this.gameManager.configSFX)
		{
			AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_15"), this.gameManager.transform.position);
		}
		this.gameManager.playerHpBarHighLight.WarningInvincibility();
		this.gameManager.warningSprite.WarningInvincibility();
		for (int i = 0; i < this.gameManager.itemList.Count; i++)
		{
			if (this.gameManager.itemList[i].GetIconSpriteName() == "buffSkill_icon_3" && this.gameManager.itemList[i].GetItemCount() > 0)
			{
				this.gameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", this.gameManager.itemList[i].GetIconSpriteName());
				this.gameManager.itemList[i].AddItemCount(-1);
				// The icon panel is sent the count left after the decrement. For example, an item
				// at 1 charge shows 0 and then drops its passive below.
				this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetItemCount(this.gameManager.itemList[i].GetIconSpriteName(), this.gameManager.itemList[i].GetItemCount());
				if (this.gameManager.itemList[i].GetItemCount() < 1)
				{
					this.gameManager.itemList[i].RemovePassive();
					this.gameManager.ingamePanel.stageParam.elixirShield = false;
				}
				// Stopping here means one guard consumes at most one charge, even if several
				// matching items are listed.
				break;
			}
		}
	}

	/// <summary>
	/// Uses the pad index directly as the slot, and places the sprite at the pad's x and y with z
	/// -0.7 so it draws in front. ShowBad fills the same pool by ring counter, so one slot can be
	/// switched between the "icon_miss" and "icon_bad" sprite names.
	/// </summary>
	public void ShowMiss(int index)
	{
		this.missTouchLabel[index].transform.position = new Vector3(this.gameManager.padsList[index].gameObject.transform.position.x, this.gameManager.padsList[index].gameObject.transform.position.y, -0.7f);
		this.missTouchLabel[index].spriteName = "icon_miss";
		this.missTouchLabel[index].gameObject.SetActive(true);
		this.gameManager.phaseChangeSoundEffect.delaytimeOutCount++;
		// With misses at 0, 2 and 6 seconds, the voice plays at 0. At 2 the timer still holds
		// about 3, so it stays silent. By 6 the timer has reached zero or below, so it plays
		// again.
		if (this.gameManager.ingamePanel.stageParam.configSFX && this.missSoundTime <= 0f)
		{
			AudioSource.PlayClipAtPoint(this.missSound, this.gameManager.transform.position);
			this.missSoundTime = this.MISS_SOUND_LIMIT;
		}
	}

	public void ShowCounter(int index)
	{
		this.counterTextSprite[index].transform.position = new Vector3(this.gameManager.padsList[index].gameObject.transform.position.x, this.gameManager.padsList[index].gameObject.transform.position.y, -0.7f);
		this.counterTextSprite[index].gameObject.SetActive(true);
	}

	public void ShowCritical(int index)
	{
		this.criticalTextSprite[index].transform.position = new Vector3(this.gameManager.padsList[index].gameObject.transform.position.x, this.gameManager.padsList[index].gameObject.transform.position.y, -0.7f);
		this.criticalTextSprite[index].gameObject.SetActive(true);
	}

	/// <summary>
	/// Feeds failCount instead of the delaytimeOutCount that ShowMiss raises, and has its own sound
	/// cooldown.
	/// </summary>
	public void ShowBad(float x, float y)
	{
		int nextBadIndex = this.GetNextBadIndex();
		this.missTouchLabel[nextBadIndex].gameObject.transform.position = new Vector3(x, y, -0.7f);
		this.missTouchLabel[nextBadIndex].spriteName = "icon_bad";
		this.missTouchLabel[nextBadIndex].gameObject.SetActive(true);
		this.gameManager.phaseChangeSoundEffect.failCount++;
		if (this.gameManager.ingamePanel.stageParam.configSFX && this.badSoundTime <= 0f)
		{
			AudioSource.PlayClipAtPoint(this.badSound, this.gameManager.transform.position);
			this.badSoundTime = this.BAD_SOUND_LIMIT;
		}
	}

	private int GetNextBadIndex()
	{
		this.badIndex++;
		if (this.badIndex >= 24)
		{
			this.badIndex = 0;
		}
		return this.badIndex;
	}

	public void ShowTouchMaster(Vector3 pos)
	{
		int nextTouchMasterIndex = this.GetNextTouchMasterIndex();
		// Unlike the pad-indexed effects, this sets the local position, so pos must be in this
		// object's space.
		this.touchMasterSkillAnimator[nextTouchMasterIndex].gameObject.transform.localPosition = pos;
		this.touchMasterSkillAnimator[nextTouchMasterIndex].gameObject.SetActive(true);
	}

	private int GetNextTouchMasterIndex()
	{
		this.touchMasterIndex++;
		if (this.touchMasterIndex >= 24)
		{
			this.touchMasterIndex = 0;
		}
		return this.touchMasterIndex;
	}

	public void ShowTimeOutEssence(int index)
	{
		// Rotate is relative, so each call adds another random 0 to 360 degree turn on top of the
		// slot's existing rotation.
		this.timeOutEffect[index].transform.Rotate(this.timeOutEffect[index].gameObject.transform.forward, UnityEngine.Random.Range(0f, 360f));
		this.timeOutEffect[index].transform.position = this.gameManager.padsList[index].gameObject.transform.position;
		this.timeOutEffect[index].GetComponent<TweenPosition>().from = this.timeOutEffect[index].transform.localPosition;
		// The tween drops the sprite 20 units in local space from where the pad put it.
		this.timeOutEffect[index].GetComponent<TweenPosition>().to = this.timeOutEffect[index].transform.localPosition - new Vector3(0f, 20f, 0f);
		// Random.Range with integers excludes the upper bound, so the suffix is 5, 6, 7 or 8.
		this.timeOutEffect[index].GetComponent<UISprite>().spriteName = "15-1_EssenceMissileBreak_00" + UnityEngine.Random.Range(5, 9).ToString();
		this.timeOutEffect[index].SetActive(true);
	}

	public void ShowBloodSucking(int index)
	{
		// Resetting the position before the z shift keeps repeated calls from stacking the -0.11
		// offset.
		this.padBloodSuckingSkillAnimator[index].transform.position = this.gameManager.padsList[index].gameObject.transform.position;
		this.padBloodSuckingSkillAnimator[index].transform.Translate(new Vector3(0f, 0f, -0.11f));
		this.padBloodSuckingSkillAnimator[index].SetActive(true);
		// The completion handler is replaced on every call, so exactly one
		// BloodSuckingAnimationEnd is attached when the clip finishes.
		this.padBloodSuckingSkillAnimator[index].GetComponent<tk2dSpriteAnimator>().Play();
		this.padBloodSuckingSkillAnimator[index].GetComponent<tk2dSpriteAnimator>().AnimationCompleted = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.BloodSuckingAnimationEnd);
	}

	/// <summary>
	/// The particle burst is chosen first, then the break clip plays, and then the combo effect is
	/// added. Every branch uses the same pad index for the particle and break pools.
	/// </summary>
	public void ShowBreak(int index, string clipname, Vector3 lPos)
	{
		// Critical breaks always burst with 20 short-lived particles. They are red in the offence
		// phase; in other phases startColor is not set, so the color stays whatever the slot last
		// used.
		if (clipname == "CritBreak")
		{
			this.padParticleEffect[index].startLifetime = 0.2f;
			if (this.gameManager.combatStat.GetCurrentPhase() == Zenrilin.Model.Phase.OFFENCE)
			{
				this.padParticleEffect[index].startColor = new Color(1f, 0f, 0f);
			}
			this.padParticleEffect[index].maxParticles = 20;
			this.padParticleEffect[index].transform.localPosition = lPos;
			// Stopping a running system before Play restarts the burst from the start instead of
			// continuing it.
			if (this.padParticleEffect[index].isPlaying)
			{
				this.padParticleEffect[index].Stop(true);
			}
			this.padParticleEffect[index].Play(true);
			this.padParticleEffect[index].gameObject.SetActive(true);
		}
		else if (this.gameManager.GetComboCount() >= 50)
		{
			this.padParticleEffect[index].startLifetime = 0.1f;
			if (this.gameManager.combatStat.GetCurrentPhase() == Zenrilin.Model.Phase.OFFENCE)
			{
				this.padParticleEffect[index].startColor = new Color(1f, 0.3529412f, 0f);
			}
			else
			{
				this.padParticleEffect[index].startColor = new Color(0f, 0.7921569f, 1f);
			}
			// A combo of 50 to 99 gives 10 particles; 100 or more gives 30.
			this.padParticleEffect[index].maxParticles = (this.gameManager.GetComboCount() < 100) ? 10 : 30;
			this.padParticleEffect[index].transform.localPosition = lPos;
			if (this.padParticleEffect[index].isPlaying)
			{
				this.padParticleEffect[index].Stop(true);
			}
			this.padParticleEffect[index].Play(true);
			this.padParticleEffect[index].gameObject.SetActive(true);
		}
		this.padBreakAnimator[index].transform.localPosition = lPos;
		// An inactive animator is idle, either not yet used or already ended by BreakAnimationEnd.
		// It gets the z shift, starts at frame 1 and has its completion handler attached. The
		// local position was just reset, so the shift does not build up across calls.
		if (!this.padBreakAnimator[index].activeSelf)
		{
			this.padBreakAnimator[index].transform.Translate(new Vector3(0f, 0f, -0.1f));
			this.padBreakAnimator[index].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(clipname, 1);
			this.padBreakAnimator[index].SetActive(true);
			// Delegate equality compares target and method, so this reassigns whenever the handler
			// is null or points elsewhere.
			if (this.padBreakAnimator[index].GetComponent<tk2dSpriteAnimator>().AnimationCompleted != new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.BreakAnimationEnd))
			{
				this.padBreakAnimator[index].GetComponent<tk2dSpriteAnimator>().AnimationCompleted = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.BreakAnimationEnd);
			}
		}
		else
		{
			// A break on a pad whose animation is still running restarts the clip in place,
			// keeping the existing handler.
			this.padBreakAnimator[index].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(clipname, 1);
		}
		// The combo effect uses its own ring counter rather than the pad index, so bursts from one
		// pad do not cut each other off.
		if (this.gameManager.GetComboCount() >= 30)
		{
			int nextComboEffectIndex = this.GetNextComboEffectIndex();
			this.padComboEffect[nextComboEffectIndex].transform.localPosition = lPos;
			this.padComboEffect[nextComboEffectIndex].Show(this.gameManager);
		}
	}

	private int GetNextComboEffectIndex()
	{
		this.comboEffectIndex++;
		if (this.comboEffectIndex >= 24)
		{
			this.comboEffectIndex = 0;
		}
		return this.comboEffectIndex;
	}

	/// <summary>
	/// Clearing the handler and deactivating the object sends the next ShowBreak for this pad down
	/// the inactive branch, which attaches a fresh handler.
	/// </summary>
	public void BreakAnimationEnd(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
	{
		anim.AnimationCompleted = null;
		anim.Stop();
		anim.gameObject.SetActive(false);
	}

	public void BloodSuckingAnimationEnd(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
	{
		anim.AnimationCompleted = null;
		anim.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only the time-out effect for this pad is frozen. Its three tweens are disabled in place, and
	/// inactive slots are skipped.
	/// </summary>
	public void Pause(int index)
	{
		if (this.timeOutEffect[index].activeSelf)
		{
			this.timeOutEffect[index].GetComponent<TweenPosition>().enabled = false;
			this.timeOutEffect[index].GetComponent<TweenAlpha>().enabled = false;
			this.timeOutEffect[index].GetComponent<TweenScale>().enabled = false;
		}
	}

	/// <summary>
	/// Mirrors Pause, re-enabling the tweens only if the effect is still active so hidden slots are
	/// not restarted.
	/// </summary>
	public void Resume(int index)
	{
		if (this.timeOutEffect[index].activeSelf)
		{
			this.timeOutEffect[index].GetComponent<TweenPosition>().enabled = true;
			this.timeOutEffect[index].GetComponent<TweenAlpha>().enabled = true;
			this.timeOutEffect[index].GetComponent<TweenScale>().enabled = true;
		}
	}
}
