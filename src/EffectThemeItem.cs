/*
 * Shows one effect theme row in the group bait panel. Setting EffectTheme fills the theme label,
 * the stage text and the sprite at once.
 */
using System.Collections.Generic;

using UnityEngine;

using Model = Zenrilin.Model;

[AddComponentMenu("Zenrilin/Other/EffectThemeItem")]
public class EffectThemeItem : ListViewItem<EffectThemeItem>
{
	public UILabel ThemeLabel;
	public UILabel StageLabel;
	public UISprite ThemeSprite;
	
	private Model.ThemeStageInfo effectTheme;
	public Model.ThemeStageInfo EffectTheme
	{
		get { return effectTheme; }
		set
		{
			effectTheme = value;

			// Repeated stage numbers are dropped and first-seen order is kept, so stageNums
			// [3,1,3] shows as "3,1".
			List<string> stageNumbers = new List<string>();
			foreach (short s in effectTheme.stageNums)
			{
				string number = s.ToString();

				if (!stageNumbers.Contains(number))
					stageNumbers.Add(number);
			}
			
			// A null themeName falls back to "Theme " followed by the number.
			ThemeLabel.text = effectTheme.themeName ?? string.Format("Theme {0}", effectTheme.themeNum);
			StageLabel.text = effectTheme.allStageEffect ? "ALL" : string.Join(",", stageNumbers.ToArray());
			ThemeSprite.spriteName = SpriteName.Theme(effectTheme);
		}
	}
}
