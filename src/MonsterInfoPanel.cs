/*
 * Shows one monster's details as a full panel or as a popup, with sell and enhance buttons gated
 * by a mask of allowed commands and by the monster's own flags. Show reads the monster and Options
 * from its parameters, InternalShow lays out the card, header, tweens and buttons, and the next
 * Update applies the command mask. In popup mode a parameter of grow, upgrade or mix plays a
 * success sound and banner, and upgrade also counts the shown level up from 1. The monster is
 * stored on the MonsterItem component of the same object.
 */
using UnityEngine;
using System.Collections;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Support;
using System.Collections.Generic;
using System;

[AddComponentMenu("Zenrilin/Panel/MonsterInfoPanel")]
public class MonsterInfoPanel : PanelBase {
	/// <summary>
	/// Per-show settings: which commands may be offered, popup layout, a callback run on Hide, and
	/// a parameter naming the enhancement that just succeeded.
	/// </summary>
	public class Options {
		public MonsterInfoCommand ButtonEnabled;
		public bool PopupMode;
		public Action CloseAction;
		
		public string parameter;
		
		/// <summary>
		/// A command is enabled when all its bits are set in ButtonEnabled; with SELL|GROW (0x03),
		/// GROW gives 0x02 == 0x02 and so true, while MIX gives 0x00 and so false. NONE always
		/// passes, since 0 &amp; x is 0.
		/// </summary>
		public bool IsButtonEnabled(MonsterInfoCommand command) {
			return (ButtonEnabled & command) == command;
		}
	}
	
	public enum MonsterInfoCommand {
		NONE    = 0x00,
		SELL    = 0x01,
		GROW    = 0x02,
		UPGRADE = 0x04,
		MIX     = 0x08,
		ALL     = 0x0F
	}
	
	public enum MonsterInfoEnhanceState {
		GROW = 0,
		UPGRADE = 1,
		MIX = 2,
		DISABLE = 3,
	}

	private Options options = new Options();
	private bool optionChanged = true;

	public CommonHeader.HeaderOptions DefaultHeaderOptions;
	public CommonHeader.HeaderOptions PopupHeaderOptions;

	public GameObject BgPanel;
	public GameObject growMaxLevelLabel;

	public GameObject ButtonPanel;

	public GameObject[] AnimPanels;

	public UIImageButton SellButton;
	public UIImageButton EnhanceButton;

	public UILabel EnhanceButtonLabel;

	public UILabel monsterAwakeLabel;

	private MonsterInfoEnhanceState enhanceState;

	/// <summary>
	/// Setting this also rewrites the enhance button's label and enabled state, so each of
	/// ChangeButtonLabel's successive assignments updates the UI and the last one wins.
	/// </summary>
	private MonsterInfoEnhanceState buttonEnhanceState {
		get {
			return enhanceState;
		}
		set {
			switch (value) {
				case MonsterInfoEnhanceState.DISABLE:
					EnhanceButtonLabel.text = Localization.Localize("%GRW");
					EnhanceButton.isEnabled = false;
					break;
				case MonsterInfoEnhanceState.GROW:
					EnhanceButtonLabel.text = Localization.Localize("%GRW");
					EnhanceButton.isEnabled = true;
					break;
				case MonsterInfoEnhanceState.UPGRADE:
					EnhanceButtonLabel.text = Localization.Localize("%ENH");
					EnhanceButton.isEnabled = true;
					break;
				case MonsterInfoEnhanceState.MIX:
					EnhanceButtonLabel.text = Localization.Localize("%CMB");
					EnhanceButton.isEnabled = true;
					break;
			}
			
			enhanceState = value;
		}
	}

	public UIImageButton EquipGemButton;

	public ZenrilinTable table;
	
	public GameObject CardPrefab;
	public GameObject CardPanel;

	public AudioClip successSound;
	public AudioClip growSuccessSound;
	public AudioClip levelUpSound;

	public Monster Monster {
		get {
			return transform.GetComponent<MonsterItem>().Monster;
		}
		set {
			transform.GetComponent<MonsterItem>().Monster = value;
		}
	}
	
	/// <summary>
	/// Runs once per Show after a monster is available and narrows the buttons set in InternalShow
	/// to what the options allow: selling also needs a free monster, and each enhance route needs
	/// both its command bit and the monster's matching flag.
	/// </summary>
	void Update () {
		if (optionChanged && Monster != null) {
			optionChanged = false;
			
			SellButton.isEnabled = options.IsButtonEnabled(MonsterInfoCommand.SELL) && Monster.isFreeMonster;
			ChangeButtonLabel(options.IsButtonEnabled(MonsterInfoCommand.GROW) && Monster.growable, options.IsButtonEnabled(MonsterInfoCommand.UPGRADE) && Monster.upgradable, options.IsButtonEnabled(MonsterInfoCommand.MIX) && Monster.mixable);
		}
	}
	
	void OnClickCard (MonsterItem item) {
		SceneManager.Popup<MonsterCardPopup>("MonsterCardPopup").Show(item.Monster);
	}
	
	private void InternalShow () {
		
		int level = 0;
		// For an upgrade result popup, a clone of the monster is displayed, its real level is kept
		// in level, and its shown level is reset to 1 so PlayLevelUpAnimation can count back up.
		if (options.PopupMode && !string.IsNullOrEmpty(options.parameter) && options.parameter == "upgrade") {
			// A large trigger collider sits on the panel while the count-up runs and is destroyed
			// when the animation ends or when there is nothing to count.
			BoxCollider box = gameObject.GetComponent<BoxCollider>();
			if (box == null) {
				box = gameObject.AddComponent<BoxCollider>();
			}
			box.isTrigger = true;
			box.size = new Vector3(1400f, 1000f, 1f);
			box.center = new Vector3(0f, 0f, -10f);
			
			Monster monster = (Monster)Monster.Clone();
			Monster = monster;

			level = Monster != null ? Monster.level : 1;
			if (Monster != null) {
				Monster.level = 1;
			}
		}
		else {
			BoxCollider leftoverBox = gameObject.GetComponent<BoxCollider>();
			if (leftoverBox != null) {
				Destroy(leftoverBox);
			}
		}
		
		MonsterItem item = transform.GetComponent<MonsterItem>();
		if (item.UI.Card == null) {
			item.UI.Card = NGUITools.AddChild(CardPanel, CardPrefab).GetComponent<MonsterCard>();
			item.UI.Card.Monster = Monster;
		}
		item.ClickAction = OnClickCard;
		
    	// Table and buttons appear only in full-panel mode with at least one command allowed; the
    	// popup branch below may turn them back on.
    	table.gameObject.SetActive(!options.PopupMode && options.ButtonEnabled != MonsterInfoCommand.NONE);
		ButtonPanel.SetActive(!options.PopupMode && options.ButtonEnabled != MonsterInfoCommand.NONE);
    
		BgPanel.SetActive(options.PopupMode);
		foreach (GameObject panel in AnimPanels) {
			foreach (UITweener tween in panel.transform.GetComponents<UITweener>()) {
				if (options.PopupMode) {
					tween.Reset();
				}
				tween.enabled = options.PopupMode;
			}
			foreach (UnityEngine.Animation anim in panel.transform.GetComponents<UnityEngine.Animation>()) {
				anim.enabled = !options.PopupMode;
			}
		}
    
    	HeaderOptions = options.PopupMode ? PopupHeaderOptions : DefaultHeaderOptions;
    	HeaderOptions.HelpVisible = true;
		
		if (Monster != null) {
			monsterAwakeLabel.text = string.Format("{0} {1}", Localization.Localize("MONSTER_INFO_AWAKEN"), Localization.Localize(Monster.awakenBefore ? "MONSTER_INFO_AWAKEN_YES" : "MONSTER_INFO_AWAKEN_NO"));
		}

    	base.Show();
    	
    	// A popup with a parameter is an enhancement result: every command is allowed, selling is
    	// hidden, and the enhance button reflects the monster's own flags.
    	if (options.PopupMode && !string.IsNullOrEmpty(options.parameter)) {
    		if (Monster != null) {
    			options.ButtonEnabled = MonsterInfoCommand.ALL;
    			SellButton.gameObject.SetActive(false);
      			ChangeButtonLabel(Monster.growable, Monster.upgradable, Monster.mixable);
      			
      			ButtonPanel.SetActive(true);
			table.gameObject.SetActive(true);
      			table.repositionNow = true;
    		}
    		
    		switch (options.parameter) {
    			case "grow":
				if (growSuccessSound != null) {
						NGUITools.PlaySound(growSuccessSound);
					}
    				SceneManager.Popup<BannerText>("BannerText").ShowBanner(Localization.Localize("BANNER_GROW_SUCCESS"));
    				break;
    			case "upgrade":
					if (growSuccessSound != null) {
						NGUITools.PlaySound(growSuccessSound);
					}
					SceneManager.Popup<BannerText>("BannerText").ShowBanner(Localization.Localize("BANNER_UPGRADE_SUCCESS"));

					// Counting up needs a real level above 1; at level 1 there is nothing to
					// animate, so the collider is removed at once.
					if (Monster != null && level > 1) {
						StartCoroutine(PlayLevelUpAnimation(level));
					}
					else {
						BoxCollider box = gameObject.GetComponent<BoxCollider>();
						if (box != null) {
							Destroy(box);
						}
					}
    				break;
    			case "mix":
					if (growSuccessSound != null) {
						NGUITools.PlaySound(growSuccessSound);
					}
    				SceneManager.Popup<BannerText>("BannerText").ShowBanner(Localization.Localize("BANNER_MIX_SUCCESS"));
    				break;
    		}
      	}
      	else {
      		SellButton.gameObject.SetActive(true);
      		ChangeButtonLabel(Monster.growable, Monster.upgradable, Monster.mixable);
      	}
		
		
	}

	/// <summary>
	/// Picks one hint for the level label, and the order matters: an S-grade, non-growable, mixable
	/// monster below R5 must reach the first branch before the third, which also matches it. A
	/// non-S monster that can neither grow nor upgrade hides the label.
	/// </summary>
	void OnFinishPopupAnimation(){
		if (Monster.monsterGrade == MonsterGrade.S && Monster.growable == false && Monster.rarity != MonsterRarity.R5 && Monster.mixable == true){
			growMaxLevelLabel.GetComponent<UILabel>().text = Localization.Localize("GROW_MAX_LEVEL_S");
			growMaxLevelLabel.SetActive(true);
		}
		else if(Monster.monsterGrade == MonsterGrade.S && Monster.growable == true){
			growMaxLevelLabel.GetComponent<UILabel>().text = Localization.Localize("GROW_GRADE_S");
			growMaxLevelLabel.SetActive(true);
		}
		else if(Monster.monsterGrade == MonsterGrade.S && Monster.growable == false){
			growMaxLevelLabel.GetComponent<UILabel>().text = Localization.Localize("GROW_GRADE_S_MAX");
			growMaxLevelLabel.SetActive(true);
		}
		else if (Monster.growable == false && Monster.monsterGrade != MonsterGrade.S && Monster.upgradable == true){
  			growMaxLevelLabel.GetComponent<UILabel>().text = Localization.Localize("GROW_MAX_LEVEL");
			growMaxLevelLabel.SetActive(true);
		}
		else if (Monster.growable == true && Monster.monsterGrade != MonsterGrade.S){
  			growMaxLevelLabel.GetComponent<UILabel>().text = Localization.Localize("GROW_LEVEL");
			growMaxLevelLabel.SetActive(true);
		}
		else {
			growMaxLevelLabel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Raises the displayed level by one every 0.07 seconds until it reaches the saved level,
	/// reassigning the monster to the MonsterItem each step so the item picks up the new level;
	/// going from 1 to 5 takes four steps, about 0.28 seconds.
	/// </summary>
	private IEnumerator PlayLevelUpAnimation(int level) {
		Debug.Log("Start level up animation.");
		
		MonsterItem item = transform.GetComponent<MonsterItem>();
		if (Monster == null || Monster.level >= level || item == null) {
			yield break;
		}
		
		AudioSource audioSource = gameObject.GetComponent<AudioSource>();
		if (audioSource == null) {	
			audioSource = gameObject.AddComponent<AudioSource>();
		}
		
		// A looping level-up sound plays during the count only when the sfx setting is on; the
		// source added here is destroyed at the end.
		if (audioSource != null) {
			if (Constant.Configuration("sfx") && levelUpSound != null) {
				Debug.Log("2");
				audioSource.loop = true;
				audioSource.clip = levelUpSound;
				audioSource.Play();
			}
		}
		
		while (Monster.level < level) {
			Monster.level++;
			item.Monster = Monster;
			
			yield return new WaitForSeconds(0.07f);
		}
		
		BoxCollider box = gameObject.GetComponent<BoxCollider>();
		if (box != null) {
			Destroy(box);
		}
		
		if (audioSource != null) {
			Destroy(audioSource);
		}

		Debug.Log("end level up animation.");
	}
	
	void OnFinishAnimation () {
		if (options.PopupMode && successSound != null) {
			NGUITools.PlaySound(successSound);
		}
	}

	/// <summary>
	/// Takes param[0] as the monster and param[1] as Options. With fewer than two parameters all
	/// commands are allowed, but a second parameter that is not Options gives default Options with
	/// ButtonEnabled NONE, because the ?? binds inside the conditional's else branch.
	/// </summary>
	public override void Show (params object[] param) {
		Transform ingame = SceneManager.Instance.transform.FindChild("Ingame");
		if (ingame != null) {
			ingame.GetComponent<IngameManager>().SendMessage("OnLargeCardPopShow");
		}
		
		
		if (options != null) {
			options.CloseAction = null;
		}
		Monster = param.Length == 0 ? null : param[0] as Monster;
		options = param.Length < 2 ? null : param[1] as Options ?? new Options();
		if (options == null) {
			options = new Options();
			options.ButtonEnabled = MonsterInfoCommand.ALL;
		}
		optionChanged = true;
		
		if (SceneManager.HeaderPanel != null) {
    		SceneManager.HeaderPanel.BackAction = () => {
			SceneManager.GoBack("fromMonsterInfoPanel");
		};
      	}
      	
      	InternalShow();
	}

	/// <summary>
	/// Tells the in-game manager that the large card is closing, hides the panel, and then runs the
	/// caller's close callback if one is set.
	/// </summary>
	public override void Hide (bool onGoBack) {
		Transform ingame = SceneManager.Instance.transform.FindChild("Ingame");
		if (ingame != null) {
			ingame.GetComponent<IngameManager>().SendMessage("OnLargeCardPopBack");
		}
		
		gameObject.SetActive(false);
		
		if (options.CloseAction != null) {
			options.CloseAction();
		}
	}

	public override void Restore(object param) {
		InternalShow();
	}

	private void OnClickGenPos () {
		SceneManager.Popup<MonsterGenPosPopup>("MonsterGenPosPopup").Show(Monster);
	}
	
	private void OnClickStory () {
		SceneManager.Popup<MonsterStoryPopup>("MonsterStoryPopup").Show(Monster);
	}

	private void OnClickSell () {
		// Selling is refused with a message when the inventory holds no combat monster; otherwise
		// the panel goes back once the sell call reports its result.
		List<Monster> combatMonsters = SceneManager.Inventory.monsters.FindAll( m => m.isCombatMonster);
		if (combatMonsters.Count <= 0) {
			SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_COMBAT_MONSTER");
		} 
		else {
			SceneManager.InventoryData.SellMonster(Monster, r => {
				SceneManager.GoBack();
			});
		}
	}
	
	private void OnClickGoToGem () {
		SceneManager.GoToScene("gem", Monster);
	}

	private void OnClickEnhance () {
		MoveScene();
	}
	
	/// <summary>
	/// DISABLE matches no case, so the button does nothing in that state.
	/// </summary>
	private void MoveScene () {
		switch(buttonEnhanceState) {
			case MonsterInfoEnhanceState.GROW:
				SceneManager.GoToScene("grow", Monster);
				break;
			case MonsterInfoEnhanceState.UPGRADE:
				SceneManager.GoToScene("upgrade", Monster);
				break;
			case MonsterInfoEnhanceState.MIX:
				SceneManager.GoToScene("mix", Monster);
				break;
		}
	}

	private void OnClickStatInfo () {
		SceneManager.Popup<PopupIconInfo>("PopupIconInfo").Show(null);
	}

	private void OnClickHelp () {
		SceneManager.Popup<PopupCardInfo>("PopupCardInfo").Show(null);
	}
	
	/// <summary>
	/// The assignments run in rising priority, so grow beats upgrade and upgrade beats mix; for
	/// example, upgradable and mixable gives UPGRADE. The button is disabled only when all three
	/// are false.
	/// </summary>
	private void ChangeButtonLabel (bool growable, bool upgradable, bool mixable) {
		if (mixable) {
			buttonEnhanceState = MonsterInfoEnhanceState.MIX;
		}
		if (upgradable) {
			buttonEnhanceState = MonsterInfoEnhanceState.UPGRADE;
		}
		if (growable) {
			buttonEnhanceState = MonsterInfoEnhanceState.GROW;
		}
		if (!growable && !upgradable && !mixable) {
			buttonEnhanceState = MonsterInfoEnhanceState.DISABLE;
		}
	}
	
	void OnPressGem1 () {
		if (Monster.GetFirstGem() != null) {
			SceneManager.Popup<GemInfoPopup>("GemInfoPopup").Show(Monster.GetFirstGem());
		}
	}
	
	void OnPressGem2 () {
		if (Monster.GetSecondGem() != null) {
			SceneManager.Popup<GemInfoPopup>("GemInfoPopup").Show(Monster.GetSecondGem());
		}
	}
	
	void OnPressGem3 () {
		if (Monster.GetSkillGem() != null) {
			SceneManager.Popup<GemInfoPopup>("GemInfoPopup").Show(Monster.GetSkillGem());
		}
	}
}
