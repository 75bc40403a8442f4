using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

/// <summary>
/// Picks a theme and stage to filter a list by. The popup lists the unlocked themes; a theme
/// opens its unlocked stages, and picking a stage closes the popup and calls onSelect with the
/// filter's name, theme and stage. Theme 0 stands for all themes and stage 0 for all stages of a
/// theme; those entries are offered only with openBookmark, for the lists that understand them.
/// </summary>
public class StageSelectPopup : MonoBehaviour
{
	public UILabel titleLabel;
	public UIGrid grid;
	/// <summary>
	/// One entry: a button with a UILabel; its UIButtonMessage is pointed at this popup.
	/// </summary>
	public GameObject itemPrefab;

	private List<Theme> themes;
	private Action<string, short, short> onSelect;
	private bool openBookmark;
	private Dictionary<GameObject, KeyValuePair<int, int>> entries = new Dictionary<GameObject, KeyValuePair<int, int>>();

	/// <summary>
	/// The name a list shows for its filter, e.g. "ALL", a theme name, or "Forest 2-3".
	/// </summary>
	public static string GetFilterName(List<Theme> themes, int theme, int stage)
	{
		if (theme == 0)
		{
			return Localization.Localize("ALL");
		}

		Theme found = themes == null ? null : themes.Find(t => t.themeNum == theme);
		string themeName = found != null && !string.IsNullOrEmpty(found.themeName) ? found.themeName : theme.ToString();

		if (stage == 0)
		{
			return themeName;
		}
		return string.Format("{0} {1}-{2}", themeName, theme, stage);
	}

	/// <summary>
	/// Loads the theme list first.
	/// </summary>
	public void Show(Action<string, short, short> onSelect, bool openBookmark, bool isRoot)
	{
		this.onSelect = onSelect;
		this.openBookmark = openBookmark;
		gameObject.SetActive(true);
		StartCoroutine(LoadThemes(isRoot));
	}

	/// <summary>
	/// openBookmark offers the "all" entries. isRoot opens at the theme list; otherwise the popup
	/// opens at the stages of the player's most recent theme.
	/// </summary>
	public void Show(List<Theme> themes, Action<string, short, short> onSelect, bool openBookmark, bool isRoot)
	{
		this.themes = themes;
		this.onSelect = onSelect;
		this.openBookmark = openBookmark;
		gameObject.SetActive(true);
		Open(isRoot);
	}

	IEnumerator LoadThemes(bool isRoot)
	{
		SceneManager.Instance.Popup("LoadingPopup").Show();
		yield return StartCoroutine(ApiRequestFactory.GetThemeList().Send<List<Theme>>(l => themes = l));
		SceneManager.Instance.Popup("LoadingPopup").Hide();

		Open(isRoot);
	}

	void Open(bool isRoot)
	{
		Player player = SessionUtil.FindPlayer();
		if (!isRoot && player != null && themes != null && themes.Exists(t => t.themeNum == player.recentThemeNum))
		{
			ShowStages(player.recentThemeNum);
		}
		else
		{
			ShowThemes();
		}
	}

	void ShowThemes()
	{
		ClearEntries();
		if (titleLabel != null)
			titleLabel.text = Localization.Localize("ALL");

		if (openBookmark)
		{
			AddEntry(Localization.Localize("ALL"), 0, 0);
		}
		if (themes != null)
		{
			foreach (Theme theme in themes)
			{
				if (theme.stageInfos != null && theme.stageInfos.Exists(s => s.unlock))
				{
					// A theme entry with stage -1 opens that theme's stages.
					AddEntry(theme.themeName, theme.themeNum, -1);
				}
			}
		}
		grid.repositionNow = true;
	}

	void ShowStages(int themeNum)
	{
		ClearEntries();
		if (titleLabel != null)
			titleLabel.text = GetFilterName(themes, themeNum, 0);

		if (openBookmark)
		{
			AddEntry(GetFilterName(themes, themeNum, 0), themeNum, 0);
		}
		Theme theme = themes.Find(t => t.themeNum == themeNum);
		if (theme != null && theme.stageInfos != null)
		{
			foreach (StageEnableInfo stage in theme.stageInfos)
			{
				if (stage.unlock)
				{
					AddEntry(GetFilterName(themes, themeNum, stage.stageNum), themeNum, stage.stageNum);
				}
			}
		}
		grid.repositionNow = true;
	}

	void AddEntry(string text, int theme, int stage)
	{
		GameObject go = NGUITools.AddChild(grid.gameObject, itemPrefab);
		UILabel label = go.GetComponentInChildren<UILabel>();
		if (label != null)
			label.text = text;
		UIButtonMessage message = go.GetComponent<UIButtonMessage>();
		if (message != null)
		{
			message.target = gameObject;
			message.functionName = "OnClickItem";
		}
		go.SetActive(true);
		entries.Add(go, new KeyValuePair<int, int>(theme, stage));
	}

	void ClearEntries()
	{
		foreach (GameObject go in entries.Keys)
		{
			NGUITools.Destroy(go);
		}
		entries.Clear();
	}

	void OnClickItem(GameObject go)
	{
		KeyValuePair<int, int> entry;
		if (go == null || !entries.TryGetValue(go, out entry))
		{
			return;
		}

		if (entry.Value < 0)
		{
			ShowStages(entry.Key);
			return;
		}

		Hide();
		if (onSelect != null)
		{
			onSelect(GetFilterName(themes, entry.Key, entry.Value), (short)entry.Key, (short)entry.Value);
		}
	}

	public void Hide()
	{
		ClearEntries();
		gameObject.SetActive(false);
	}

	private void OnClickClose()
	{
		Hide();
	}

	private void OnBackButtonPressed()
	{
		Hide();
	}
}
