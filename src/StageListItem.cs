/*
 * Draws one stage entry, either as locked or as unlocked with its details. Stage must be set
 * before Init. Init reads the stage to choose the panels, the fee, the hard or normal background,
 * and the progress slider. For WIN_COUNT stages it also sets the map pieces and the clear count,
 * and for MONSTER_COLLECT stages the target monster name. UnLock is a coroutine that plays the
 * unlock and locker animations, marks the stage as unlocked and runs Init again. A click on the
 * item is passed to ClickAction.
 */
using System;
using UnityEngine;
using System.Collections;
using Zenrilin;
using Zenrilin.Support;

[AddComponentMenu("Zenrilin/Other/StageListItem")]
public class StageListItem : MonoBehaviour
{
	public GameObject LockedPanel;
	public GameObject UnlockedPanel;

	public GameObject MonsterCardPrefab;
	public GameObject UniqueMonsterPanel;

	public UILabel StageNumLabel;
	public UILabel StageFeeLabel;
	public UILabel MonsterClearCountLabel;
	public UILabel TotalMonsterCountLabel;
	public UILabel stageClearLabel;
	public UILabel stageMonsterName;
	public UILabel StageTitle;
	public GameObject spriteTargetMap;
	public UISprite spriteTargetMonster;

	public UISlider slider;

	public GameObject backgroundNormal;
	public GameObject backgroundHard;

	public System.Action<StageListItem> ClickAction;

	public tk2dSpriteAnimator unlockAnimator;
	public tk2dSpriteAnimator locker;
	public AudioClip unlockSoundEfftect;
	public AudioClip unlockCompleteSoundEffect;

	public GameObject eventTag;

	MonsterCard monsterCard;
	Zenrilin.Model.Stage stage;
	bool isHardMode;

	void Awake() {
		// The unlock animator stays hidden until UnLock plays it.
		unlockAnimator.gameObject.SetActive(false);
	}

	public Zenrilin.Model.Stage Stage
	{
		get { return stage; }
		set { stage = value; }
	}
	
	public void Init()
	{
		LockedPanel.SetActive(!stage.completePrecedeStage);
		UnlockedPanel.SetActive(stage.completePrecedeStage);

		if (stage.completePrecedeStage) {
			isHardMode = stage.isHardMode;
			StageNumLabel.text = string.Format("{0}.", stage.stageNum);
			StageFeeLabel.text = stage.playFee.ToString("N0");
			if(stage.stageQualifyType == Zenrilin.Model.StageQualifyType.WIN_COUNT)
			{
				SetMapPeice(stage.needMapEffect);
			}
			spriteTargetMap.SetActive(stage.stageQualifyType == Zenrilin.Model.StageQualifyType.WIN_COUNT);
			spriteTargetMonster.gameObject.SetActive(stage.stageQualifyType == Zenrilin.Model.StageQualifyType.MONSTER_COLLECT);
			stageClearLabel.gameObject.SetActive(stage.stageQualifyType == Zenrilin.Model.StageQualifyType.WIN_COUNT);
			stageMonsterName.gameObject.SetActive(stage.stageQualifyType == Zenrilin.Model.StageQualifyType.MONSTER_COLLECT);
			MonsterClearCountLabel.text = stage.collectedMonsterCount.ToString();
			TotalMonsterCountLabel.text = stage.appearMonsterCount.ToString();
			backgroundHard.SetActive(isHardMode);
			backgroundNormal.SetActive(!isHardMode);

			// The appear count is checked first to avoid dividing by zero. For example, 3
			// collected of 12 gives a slider value of 0.25.
			if (slider != null && stage.appearMonsterCount > 0)
			{
                slider.sliderValue = (float)stage.collectedMonsterCount / stage.appearMonsterCount;
			}
			if (stage.stageQualifyType == Zenrilin.Model.StageQualifyType.WIN_COUNT) {
				StageTitle.text = Localization.Localize ("STAGE_TITLE_CLEAR");
				// The cleared count is capped at the goal, so 7 clears against a goal of 5 shows
				// "5/5". The [eeeeee] tag is NGUI colour markup for the part after it.
				stageClearLabel.text = string.Format ("{0}[eeeeee]/{1}", Mathf.Min(stage.clearedCount, stage.qualifyWinCount), stage.qualifyWinCount);

			} else if(stage.stageQualifyType == Zenrilin.Model.StageQualifyType.MONSTER_COLLECT) {
				StageTitle.text = Localization.Localize ("STAGE_TITLE_MONSTER");

				// An empty qualifyMonsterName leaves the monster label as it was.
				if (!string.IsNullOrEmpty(stage.qualifyMonsterName)) {
					if(stage.cleared)
					{
						stageMonsterName.text = Localization.Localize("STAGE_TITLE_MONSTER_CLEARED");
					}else {
						stageMonsterName.text = stage.qualifyMonsterName;
					}

				}
			} else {
				StageTitle.text = "??";
			}

			if (eventTag != null)
				eventTag.SetActive (stage.dailyEvent);
		} else if (monsterCard != null) {
			DestroyImmediate(monsterCard);
			monsterCard = null;
		}
	}

	void SetMapPeice(bool mapEffect)
	{
		string basepath = "Unlocked/mapImage";
		// The map variant is picked by the goal count, for example qualifyWinCount 5 gives
		// "Unlocked/mapImage/map5". If the container or that variant is missing, a UnityException
		// is thrown.
		string path = string.Format ("Unlocked/mapImage/map{0}", stage.qualifyWinCount);
		Transform t = transform.FindChild (basepath);
		Transform map = transform.FindChild (path);
		if (map == null || t == null) {
			throw new UnityException ("no map image");
		}

		// Only the matching variant stays active among the container's children.
		for (int i=0; i<t.childCount; i++) {
			if(t.GetChild(i) != map)
				t.GetChild(i).gameObject.SetActive(false);
			else
				t.GetChild(i).gameObject.SetActive(true);
		}

		for (int i=0; i<map.childCount; i++) {

			Transform child = map.GetChild(i);
			TweenScale scaler = child.GetComponent<TweenScale>();

			// Only the most recently cleared piece keeps its TweenScale, and only when mapEffect
			// is set. With clearedCount 3 that is piece index 2, and the TweenScale is removed
			// from every other piece.
			if(!mapEffect || i != stage.clearedCount - 1)
			{
				Destroy(scaler);
			}


			// The first UISprite found, including inactive ones, is tinted white for cleared
			// pieces and gray for the rest. A piece with no sprite makes the index throw.
			UISprite sprite = child.GetComponentsInChildren<UISprite>(true)[0];
			if (i < stage.clearedCount) {
				sprite.color = Color.white;
			} else {
				sprite.color = Color.gray;
			}
		}
	}
	
	#region Event Handler
	private void OnClick()
	{
		if (ClickAction != null)
		{
			ClickAction(this);
		}
	}
	
	private void OnClickCard(MonsterCard card)
	{
		OnClick();
	}
	#endregion

	public IEnumerator UnLock() {
		unlockAnimator.gameObject.SetActive(true);
		unlockAnimator.Play();

		yield return new WaitForSeconds(1f);
		unlockAnimator.gameObject.SetActive(false);
		locker.gameObject.SetActive(true);

		locker.Play();
		if(unlockSoundEfftect != null)
			NGUITools.PlaySound(unlockSoundEfftect);
		// Waits one frame at a time until the locker animation stops.
		while(locker.Playing)
			yield return null;

		// The flag is set before Init so that Init draws the unlocked panel instead of the locked
		// one.
		stage.completePrecedeStage = true;
		Init();

		if (unlockCompleteSoundEffect != null) {
			NGUITools.PlaySound(unlockCompleteSoundEffect);
		}

		// This last wait holds a caller that yields on this coroutine for half a second after the
		// unlock completes.
		yield return new WaitForSeconds(0.5f);
	}
}
