/*
 * Builds the achievement list screen and switches it between completed and uncompleted
 * achievements. Show puts up a loading popup and requests the achievement list. The Start
 * coroutine waits for the answer, creates one pane per achievement, reveals the panels and hides
 * the popup. The top button and pane clicks only set flags or toggle panes, and Update applies the
 * filter and re-lays the table once startComplete is set.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using System;
using Zenrilin.Util;
using Zenrilin.Support;

public class AchievementPanel : PanelBase
{
    public GameObject characterPanel;
    public GameObject topButtonPanel;
    public GameObject listPanel;
    public AchievementTopButton topButton;
    public UIDraggablePanel dragPanel;
    public UITable achievmentTable;

    private AchievementInfo achievementInfo;

    public GameObject achievementPrefab;

    private bool togglePressed;
    private bool showCompletedStuff = false;

    private bool startComplete; // 컴포넌트 로딩 완료
    private bool resetPosition;

    private bool needReposition;

    private void Awake()
    {
        topButton.OnToggle += OnClickToggle;
    }

    public override void Show(params object[] param)
    {
        SceneManager.Popup("LoadingPopup").Show();
        base.Show(param);
        StartCoroutine(InitAchievements());
    }

    IEnumerator Start()
    {
        // Start runs as a coroutine and polls each frame, because achievementInfo arrives
        // asynchronously from InitAchievements, which Show starts.
        while (achievementInfo == null || SceneManager == null)
            yield return null;

        foreach (Achievement ach in achievementInfo.unClearedAchievements)
        {
            // With the default filter (showCompletedStuff false), uncleared panes start visible
            // and cleared ones hidden.
            AddAchievementPane(ach, !showCompletedStuff);
        }

        foreach (Achievement ach in achievementInfo.clearedAchievements)
        {
            AddAchievementPane(ach, showCompletedStuff);
        }

        // Setting togglePressed makes the next Update apply the filter and re-lay the table for
        // the first time.
        togglePressed = true;
        NGUITools.SetActive(characterPanel, true);
        NGUITools.SetActive(topButtonPanel, true);
        NGUITools.SetActive(listPanel, true);
        SceneManager.Popup("LoadingPopup").Hide();

        startComplete = true;
    }

    private void AddAchievementPane(Achievement ach, bool active)
    {
        AchievementPane pane = NGUITools.AddChild(
            achievmentTable.gameObject,
            achievementPrefab).GetComponent<AchievementPane>();

        pane.Achievement = ach;
        // Each pane's button message is routed to this panel and its drags to the shared list drag
        // panel. OnReposition re-lays the table whenever a pane expands or collapses.
        pane.OnReposition += OnReposition;

        var button = pane.GetComponent<UIButtonMessage>();
        button.target = gameObject;

        var dragpanelContents = pane.GetComponent<UIDragPanelContents>();
        dragpanelContents.draggablePanel = dragPanel;

        NGUITools.SetActive(pane.gameObject, active);
    }

    void Update()
    {
        if (startComplete && togglePressed)
        {
            // Passing true includes inactive panes, which is needed because the filter itself
            // deactivates them. After filtering, the table is re-laid and the scroll position
            // reset.
            AchievementPane[] panes = achievmentTable.GetComponentsInChildren<AchievementPane>(true);
            foreach (AchievementPane pane in panes)
            {
                pane.SetActive(showCompletedStuff);
            }

            achievmentTable.Reposition();
            dragPanel.ResetPosition();

            togglePressed = false;
            resetPosition = false;
        }
        else if (resetPosition)
        {
            Debug.Log("resetPosition");
            dragPanel.ResetPosition();
            resetPosition = false;
        }
        else if (needReposition)
        {
            Debug.Log("needReposition");
            achievmentTable.repositionNow = true;
            needReposition = false;
        }
    }

    private void OnReposition(object sender, EventArgs e)
    {
        achievmentTable.Reposition();
    }

    private void OnClickToggle(bool completed)
    {
        // Open panes are collapsed before the filter flips, so no row is still expanded when it
        // reappears later.
        CloseAllPane();

        showCompletedStuff = completed;
        togglePressed = true;
    }

    private void CloseAllPane()
    {
        AchievementPane[] panes = achievmentTable.GetComponentsInChildren<AchievementPane>(true);

        foreach (AchievementPane pane in panes)
        {
            if (pane.isOpened)
                pane.OnToggle();
        }
        
    }

    private void OnClickPanel(GameObject sender)
    {
        AchievementPane pane = sender.GetComponent<AchievementPane>();

        // Clicking an already open pane does nothing. Clicking a closed one first collapses every
        // other open pane, so this path leaves one pane expanded.
        if (pane != null && !pane.isOpened)
        {
            CloseAllPane();

            pane.OnToggle();
        }
    }

    IEnumerator InitAchievements()
    {
        // The callback only stores the result; the Start coroutine picks it up.
        yield return StartCoroutine(ApiRequestFactory.GetAchievementList().Send<AchievementInfo>((r) =>
        {
            achievementInfo = r;
        }, null));
    }
}
