/*
 * Lists the player's monster collection in a grid. Start loads the collection list behind a
 * loading popup, then InitList fills the grid and enables the slide-in animation, which OnEnable
 * replays on later activations. Choosing a theme and stage in the stage-select popup rebuilds the
 * grid from the filtered list. Tapping or long-pressing a visible card opens BookMonsterInfoPanel
 * with that card's collection data.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

[AddComponentMenu("Zenrilin/Panel/MonsterBookPanel")]
public class MonsterBookPanel : PanelBase
{
    public MonsterGridView GridView;
    public UILabel FilterLabel;
    public StringFormat CapturedMonster;
    public TweenPosition SlideAnim;
    public GameObject SortByName;
    public GameObject SortByRarity;

    private int filterTheme = 0;
    private int filterStage = 0;
    private CollectionInfo collectionInfo;
    private MonsterField  sortBy = MonsterField.MONSTER_NAME;

    private IEnumerator Start()
    {
        yield return SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.GetCollectionList(), r => collectionInfo = r);

        if (collectionInfo != null)
        {
            InitList();
            SlideAnim.enabled = true;
        }
    }

    private void OnEnable()
    {
        if (SlideAnim.enabled)
        {
            SlideAnim.Reset();
            SlideAnim.Play(true);
        }
    }

    /// <summary>
    /// Cards whose SimpleMonster.visible is false ignore both taps and long presses.
    /// </summary>
    private void OnClickCard(MonsterGridViewItem card)
    {
        if (card.SimpleMonster.visible)
        {
            this.SceneManager.ShowPanel("BookMonsterInfoPanel", card.MonsterCollectionData);
        }
    }

    private int CompareMonster(MonsterCard card1, MonsterCard card2)
    {
        return SimpleMonster.Compare((card1 == null ? (SimpleMonster)null : card1.SimpleMonster), (card2 == null ? (SimpleMonster)null : card2.SimpleMonster), SimpleMonster.SortOrder[sortBy]);
    }

    private void InitList()
    {
        if (collectionInfo != null)
        {
            CapturedMonster.Format(collectionInfo.captureMonsterCount, collectionInfo.monsterCount);
            GridView.OnClickItem     = OnClickCard;
            GridView.OnLongPressItem = OnClickCard;
            GridView.InitList(collectionInfo.monsters, sortBy);
        }
    }

    /// <summary>
    /// A theme of 0 lets every monster pass. Otherwise a monster needs an appearTheme with that
    /// themeNum, and when filterStage is non-zero, that theme's stageNums must contain the stage.
    /// For example, theme 3 with stage 0 keeps any monster appearing anywhere in theme 3. Monsters
    /// with null appearThemes are dropped whenever a theme is set.
    /// </summary>
    private bool MonsterFilter(MonsterCollectionData monster)
    {
        bool result = filterTheme == 0;

        if (result == false && monster.appearThemes != null)
        {
            result = monster.appearThemes.Find(e => e.themeNum == filterTheme && (filterStage == 0 || e.stageNums.Contains((short)filterStage))) != null;
        }

        return result;
    }

    private void SetFilter(string filterName, short themeNum, short stageNum)
    {
        filterTheme     = themeNum;
        filterStage     = stageNum;
        FilterLabel.text = filterName;

        // Filters the full loaded list each time, so a new filter replaces the previous one rather
        // than narrowing it.
        GridView.InitList(collectionInfo.monsters.FindAll(MonsterFilter), sortBy);
    }
    
    /// <summary>
    /// Ignored until the collection list has loaded, since SetFilter reads collectionInfo.monsters.
    /// </summary>
    private void OnClickFilter()
    {
        if (collectionInfo == null)
            return;

        this.SceneManager.Popup<StageSelectPopup>("StageSelectPopup").Show((n, t, s) => SetFilter(n, t, s), true, false);
    }

    private void OnClickSort()
    {
        // Switches between name and deck-cost ordering and hands the new field to the grid.
        sortBy = sortBy == MonsterField.MONSTER_NAME ? MonsterField.DECK_COST : MonsterField.MONSTER_NAME;

        SortByName.SetActive(sortBy == MonsterField.MONSTER_NAME);
        SortByRarity.SetActive(sortBy == MonsterField.MONSTER_RARITY);
        GridView.SortBy = sortBy;
    }
}
