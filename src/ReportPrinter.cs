/*
 * Drives an animated printer that shows the player's statistics or a monster breakdown on a sheet
 * of paper. SetInformation fills every label from PlayerInfo and the session player, then calls
 * Popup to tween the printer in; OnPrintPopupComplete then prints the paper, or resets it after a
 * popdown. OnClickSwitch drops a copy of the current sheet, flips between the STAT and MONSTER
 * pages and prints again, and OnPrintComplete slides the side buttons in only for MONSTER. isPopup
 * and isPrinted track the printer and the paper so that Popdown knows what to undo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;

public class ReportPrinter : MonoBehaviour {

	/// <summary>
	/// Which page is shown: player statistics or monster counts.
	/// </summary>
	enum DisplayStatus {
		STAT,
		MONSTER
	}
	
	[System.Serializable]
	public class PlayerInfoLabels {
		public UILabel tuneProductivity;
		public UILabel essenceProductivity;
		public UILabel gatcharPointProductivity;
		public UILabel captureMonsterCount;
		public UILabel stagePlayCount;
		public UILabel stageClearCount;
	}

	[System.Serializable]
	public class MonsterInfoLabel {
		public UILabel totalMonster;
		public UILabel rare1;
		public UILabel rare2;
		public UILabel rare3;
		public UILabel rare4;
		public UILabel rare5;
		public UILabel grade1;
		public UILabel grade2;
		public UILabel grade3;
		public UILabel grade4;
		public UILabel grade5;
		public UILabel level1;
		public UILabel level2;
		public UILabel level3;
		public UILabel level4;
		public UILabel level5;
		public UILabel level6;
		public UILabel type1;
		public UILabel type2;
	}

	/// <summary>
	/// One selectable filter. Button needs BG and BGSelected children, and Layer is shown while the
	/// group is selected.
	/// </summary>
	[System.Serializable]
	public class ButtonGroup {
		public	string GroupName;
		public	GameObject Button;
		public	GameObject Layer;
	}

	public GameObject printerMachine;
	public GameObject paper;
	public GameObject toggleButton;
	private DisplayStatus displayStatus;
	
	private PlayerInfo playerInfo;
	public PlayerInfoLabels playerLabels;
	public MonsterInfoLabel monsterInfoLabel;
	public ButtonGroup[] buttonGroup;
	
	public UILabel playerLevel;
	public UILabel playerLevelRate;
	public UISlider playerExpSlider;
	public UISprite playerStar;
	
	public GameObject panelPlayerInformation;
	public GameObject panelMonsterInformation;
	
	public GameObject sideButtonGroup;
	
	/// <summary>
	/// True from Popup until Popdown; decides whether a finished printer tween prints the paper or
	/// resets it.
	/// </summary>
	private bool isPopup;
	/// <summary>
	/// Set when printing finishes and cleared by ResetPaper; Popdown drops a copy of the paper only
	/// while this is set.
	/// </summary>
	private bool isPrinted;
	
#region Actions
    void Awake()
    {
		displayStatus = DisplayStatus.STAT;
    }
	
	public IEnumerator SetInformation(PlayerInfo info) {
		var player = SessionUtil.FindPlayer();
		playerInfo = info;
		
		// Base, buffed and skilled per-second rates are summed and scaled to an hour, so 0.5, 0.25
		// and 0.25 per second give 3600.
		playerLabels.tuneProductivity.text = 
			string.Format(Localization.instance.Get("MYINFO_HOURS"), 
				(info.tuneProductivityPerSec*3600 + info.tuneProductivityPerSecByBuffed*3600 + info.tuneProductivityPerSecBySkilled*3600));
		playerLabels.essenceProductivity.text = 
			string.Format(Localization.instance.Get("MYINFO_HOURS"), 
				(info.essenceProductivityPerSec*3600 + info.essenceProductivityPerSecByBuffed*3600 + info.essenceProductivityPerSecBySkilled*3600));
		playerLabels.gatcharPointProductivity.text = 
			string.Format(Localization.instance.Get("MYINFO_HOURS"), 
				(info.gatcharPointProductivityPerSec*3600 + info.gatcharPointProductivityPerSecByBuffed*3600 + info.gatcharPointProductivityPerSecBySkilled*3600));
		playerLabels.captureMonsterCount.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.captureMonsterCount);
		playerLabels.stagePlayCount.text = 
			string.Format(Localization.instance.Get("MYINFO_TIMES"), info.stagePlayCount);
		playerLabels.stageClearCount.text = 
			string.Format(Localization.instance.Get("MYINFO_TIMES"), info.stageClearCount);
		
		monsterInfoLabel.totalMonster.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.ownedMonsterCount);
		// Label numbering runs opposite to the rarity keys: rare1 shows R5 and rare5 shows R1.
		monsterInfoLabel.rare1.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterRarityCount["R5"]);
		monsterInfoLabel.rare2.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterRarityCount["R4"]);
		monsterInfoLabel.rare3.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterRarityCount["R3"]);
		monsterInfoLabel.rare4.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterRarityCount["R2"]);
		monsterInfoLabel.rare5.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterRarityCount["R1"]);
		// Grades map in order, from grade1 as S through grade5 as D.
		monsterInfoLabel.grade1.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterGradeCount["S"]);
		monsterInfoLabel.grade2.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterGradeCount["A"]);
		monsterInfoLabel.grade3.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterGradeCount["B"]);
		monsterInfoLabel.grade4.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterGradeCount["C"]);
		monsterInfoLabel.grade5.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterGradeCount["D"]);
		// level1 to level5 show FIFTH down to FIRST, and level6 shows SIXTH.
		monsterInfoLabel.level1.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterLevelCount["FIFTH"]);
		monsterInfoLabel.level2.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterLevelCount["FOURTH"]);
		monsterInfoLabel.level3.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterLevelCount["THIRD"]);
		monsterInfoLabel.level4.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterLevelCount["SECOND"]);
		monsterInfoLabel.level5.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterLevelCount["FIRST"]);
		monsterInfoLabel.level6.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterLevelCount["SIXTH"]);
		monsterInfoLabel.type1.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterTypeCount["FIGHTER"]);
		monsterInfoLabel.type2.text = 
			string.Format(Localization.instance.Get("MYINFO_MONSTERS"), info.monsterTypeCount["WORKER"]);
		
		playerLevel.text = string.Format("{0}", player.level);
		// At max level the label reads MAX_LEVEL; the slider takes the percent as a fraction, so
		// 45 becomes 0.45.
		playerLevelRate.text = player.ReachMaxLevel() ? Localization.Localize("MAX_LEVEL") : string.Format("{0}%", player.levelupProgressRate);
		playerExpSlider.sliderValue = player.levelupProgressRate / 100f;
		
		// Stars show only for reviveCount 1 to 5, so 3 selects icon_card_s_star_3; 0, or 6 and up,
		// hides the star.
		if(player.reviveCount > 0 && player.reviveCount < 6) {
			playerStar.spriteName = "icon_card_s_star_" + player.reviveCount;
			playerStar.gameObject.SetActive(true);
		} else {
			playerStar.gameObject.SetActive(false);
		}
			
		Popup();
		// Nothing here yields, so a caller's StartCoroutine finishes in the same frame.
		yield break;
	}
	
	/// <summary>
	/// If the printer was raised, prints the paper; if it was lowered, rewinds the paper instead.
	/// </summary>
	void OnPrintPopupComplete() {
		if(isPopup) {
			StartCoroutine(DoPrintPaper(true));
		}
		else {
			ResetPaper();
		}
	}
	
	public void Popup() {
		isPopup = true;
		
		var printer = printerMachine.GetComponent<UITweener>();
		printer.Play(true);
		NGUITools.SetActive(printerMachine, true);
		
	}
	
	public void Popdown() {		
		if(isPrinted) {
			// A coroutine started by name runs to its first yield at once, so the clone copies the
			// printed paper before ResetPaper below rewinds it.
			StartCoroutine("DoDropPaper");
			isPrinted = false;
		}
		ResetPaper();
		
		// Reverses the printer tween only when it was raised, so a repeated call only resets the
		// paper again.
		if(isPopup) {
			isPopup = false;
			var printer = printerMachine.GetComponent<UITweener>();
			printer.Play(false);
		}
	}
	
	void OnClickButton1() {
		OnClickButton("rare");
	}
	
	void OnClickButton2() {
		OnClickButton("level");
	}
	
	void OnClickButton3() {
		OnClickButton("grade");
	}
	
	void OnClickButton4() {
		OnClickButton("type");
	}
	
	void OnClickButton(string name) {
		foreach(var button in buttonGroup) {
			// Names compare case-insensitively, and every group that does not match is deselected
			// and its layer hidden.
			var selected = button.GroupName.ToLower() == name.ToLower();
			NGUITools.SetActive(button.Button.transform.FindChild("BG").gameObject, !selected);
			NGUITools.SetActive(button.Button.transform.FindChild("BGSelected").gameObject, selected);
			NGUITools.SetActive(button.Layer, selected);
		}
	}
	
	void OnClickSwitch() {
		StartCoroutine("DoDropPaper");
		ResetPaper();	
		
		// Flips between the two pages, shows only the matching panel, moves the toggle button and
		// prints a fresh sheet.
		if(displayStatus == DisplayStatus.MONSTER) {
			displayStatus = DisplayStatus.STAT;
		} else {
			displayStatus = DisplayStatus.MONSTER;
		}
		
		NGUITools.SetActive(panelPlayerInformation, displayStatus == DisplayStatus.STAT);
		NGUITools.SetActive(panelMonsterInformation, displayStatus == DisplayStatus.MONSTER);
		
		StartCoroutine("DoToggleButton");
		StartCoroutine(DoPrintPaper(true));
	}
	
	void OnPrintComplete() {
		isPrinted = true;
		var sideButtonGroupTw = sideButtonGroup.GetComponent<UITweener>();
		// Side buttons tween in only on the monster page; on the stat page their tween is rewound.
		if(displayStatus == DisplayStatus.MONSTER) {
			sideButtonGroupTw.Play(true);
		} else {
			sideButtonGroupTw.Reset();
		}
	}
#endregion
	
#region Events
	/// <summary>
	/// Disables and rewinds the paper and side-button tweens, leaving the paper ready to print from
	/// the start.
	/// </summary>
	void ResetPaper() {
		isPrinted = false;
		
		var paperTw = paper.GetComponent<UITweener>();
		paperTw.enabled = false;
		paperTw.Reset();
		
		var sideButtonGroupTw = sideButtonGroup.GetComponent<UITweener>();
		sideButtonGroupTw.enabled = false;
		sideButtonGroupTw.Reset();
	}
	
	IEnumerator DoPrintPaper(bool up) {
		var paperTw = paper.GetComponent<UITweener>();
		// True plays the print tween forward, and every caller here passes true.
		paperTw.Play(up);
		
		NGUITools.SetActive(paper, true);
		yield break;
	}
	
	IEnumerator DoToggleButton() {
		var tw = toggleButton.GetComponent<UITweener>();
		// Plays forward when switching to MONSTER and in reverse when going back to STAT.
		tw.Play(displayStatus == DisplayStatus.MONSTER);
		yield break;
	}
	
	IEnumerator DoDropPaper() {
		// A clone of the paper under the printer plays its own animation and is destroyed once it
		// stops, which leaves the real paper free for reuse.
		GameObject dropPaper = NGUITools.AddChild(printerMachine, paper);
		dropPaper.animation.Play();
		while(dropPaper.animation.isPlaying) {
			yield return null;
		}
		NGUITools.Destroy(dropPaper);
		yield break;
	}
#endregion
}
