/*
 * Shows the stages where a monster appears, taken from a Monster's or a MonsterCollectionData's
 * appearThemes, either as a list or as a localized message on noThemeLabel when nothing can be
 * listed. The popup is used once: Hide clears the list and then destroys its own game object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Support;

[AddComponentMenu("Zenrilin/Popup/MonsterGenPosPopup")]
public class MonsterGenPosPopup : MonoBehaviour {
	[Serializable]
	public class ThemeListView : ListView<EffectThemeItem, ThemeStageInfo> {
		/// <summary>
		/// Binds each list item to one stage by handing it the ThemeStageInfo.
		/// </summary>
		protected override void InitItem (EffectThemeItem item, ThemeStageInfo stage) {
			item.EffectTheme = stage;
		}
	}
	
	public ThemeListView ListView;
	
	public UILabel noThemeLabel;

	public void Show (List<ThemeStageInfo> pos) {
		gameObject.SetActive(true);
		
		// An empty input list gets a different message than a list whose stages are all filtered
		// out below.
		if (pos.Count <= 0) {
			noThemeLabel.text = Localization.Localize("MONSTER_GEN_POS_GACHA");
			noThemeLabel.gameObject.SetActive(true);
		}
		else {
			noThemeLabel.gameObject.SetActive(false);
			
			Player player = SessionUtil.FindPlayer();
			
			List<ThemeStageInfo> stages = new List<ThemeStageInfo>();
			// Keeps only stages whose themeNum does not exceed the player's tier; with tier 3 and
			// themes 2, 3 and 5, only 2 and 3 are listed.
			foreach (ThemeStageInfo info in pos) {
				if (info.themeNum <= player.tier) {
					stages.Add(info);
				}
			}
			
			if (stages.Count <= 0) {
				noThemeLabel.text = Localization.Localize("MONSTER_GEN_POS_LATER");
				noThemeLabel.gameObject.SetActive(true);
			}
			else {
				ListView.InitList(stages);
			}
		}
	}
	
	public void Show (Monster monster) {
		Show(monster.appearThemes);
	}

	public void Show (MonsterCollectionData monster) {
		Show(monster.appearThemes);
	}
	
	public void Hide () {
		ListView.ClearItems();
		gameObject.SetActive(false);

		Destroy(gameObject);
	}

	private void OnClickBG () {
		Hide();
	}

	private void OnBackButtonPressed () {
		Hide();
	}
}
