/*
 * One theme entry in the theme list, showing its name, collection progress, lock state and event
 * tag. Assigning Theme redraws every widget from the theme and the current player's tier. UnLock
 * plays the banner, focus and lock animations, then assigns the theme again with its new unlock
 * tier so the item redraws as unlocked. Clicks go out through ClickAction.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;

using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Other/ThemeListItem")]
public class ThemeListItem : MonoBehaviour {
	public UISprite ThemeSprite;
	public UILabel ThemeName;

	public GameObject Locked;
	public GameObject Completed;
	public GameObject clearInfoLayer;

	public UILabel MonsterClearCount;
	public UILabel TotalMonsterCount;
	public UILabel labelSep;
	
	public UISlider slider;
	Theme theme;

	public Action<ThemeListItem> ClickAction;
	
	public AudioClip soundLocked;
	
	public tk2dSpriteAnimator lockAnimator;
	public tk2dSpriteAnimator lockFocusAnimator;
	
	public AudioClip unlockSoundEfftect;
	public AudioClip unlockCompleteSoundEffect;

	public GameObject eventTag;

	/// <summary>
	/// The focus animation object starts hidden and is shown only during UnLock.
	/// </summary>
	void Awake() {
		lockFocusAnimator.gameObject.SetActive(false);
	}

	public Theme Theme {
		get {
			return this.theme;
		}

		set {
			this.theme = value;
		
			Player player = SessionUtil.FindPlayer();
			// With no player the theme counts as locked; otherwise it is locked while tier is
			// below unlockTier, for example tier 3 against unlockTier 4.
			bool locked = player == null ? true : player.tier < this.theme.unlockTier;

			ThemeName.text = theme.themeName;
			MonsterClearCount.text = theme.collectedMonster.ToString();
			TotalMonsterCount.text = theme.totalMonster.ToString();
			// Completed themes hide the count, separator and total and show the completed marker
			// instead.
			MonsterClearCount.gameObject.SetActive(!theme.collectionCompleted);
			TotalMonsterCount.gameObject.SetActive(!theme.collectionCompleted);
			labelSep.gameObject.SetActive(!theme.collectionCompleted);
			Completed.SetActive(theme.collectionCompleted);

			Locked.SetActive(locked);
			clearInfoLayer.SetActive(!locked);
			
			if (locked) {
				ThemeSprite.color = Color.gray;
			} else {
				ThemeSprite.color = Color.white;
			}
			
			// Skipped when totalMonster is 0, so there is no division by zero; 12 of 30 collected
			// gives 0.4.
			if (slider != null && theme.totalMonster != 0) {
				slider.sliderValue = ( float ) theme.collectedMonster / ( float ) theme.totalMonster;
			}
			
			eventTag.SetActive(theme.dailyEvent);
		}
	}

	public void SetDraggablePanel(UIDraggablePanel panel) {
		UIDragPanelContents contents = this.GetComponent<UIDragPanelContents>();
		if (contents != null) {
			contents.draggablePanel = panel;
			contents.enabled = panel != null;
		}
	}

	void OnClick() {
		if (ClickAction != null) {
			ClickAction(this);
		}
	}
	
	/// <summary>
	/// Waits until the banner reports that its animation has finished, plays the focus animation
	/// for one second, then plays the lock animation until it stops.
	/// </summary>
	public IEnumerator UnLock(int unlockTier) {
		
		bool waiting = true;
		
		BannerText popup = SceneManager.Instance.Popup<BannerText>("BannerText");
		popup.onFinishAnimation = () => waiting = false;
		
		popup.ShowBanner(this.theme.themeName, false);
		
		while(waiting) {
			yield return null;
		}
		
		lockFocusAnimator.gameObject.SetActive(true);
		lockFocusAnimator.Play();
		
		yield return new WaitForSeconds(1f);
		
		lockFocusAnimator.gameObject.SetActive(false);
		lockAnimator.gameObject.SetActive(true);
		lockAnimator.Play();

		if (unlockSoundEfftect != null) {
			NGUITools.PlaySound(unlockSoundEfftect);
		}
		
		while(lockAnimator.Playing) {
			yield return null;
		}
		
		Theme theme = this.theme;
		// Assigning through the property rather than the field is what recomputes the lock state
		// and redraws the item.
		theme.unlockTier = unlockTier;
		this.Theme = theme;
		
		
		
		if (unlockCompleteSoundEffect != null) {
			NGUITools.PlaySound(unlockCompleteSoundEffect);
		}
	}
}
