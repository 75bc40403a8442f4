/*
 * Shows the championship ranking list with the player's own rank bar. Show opens the panel,
 * requests the ranking through the loading popup and fills the info view. The result goes to the
 * SetRank coroutine, which builds the own bar and one bar per ranking row. Clicking another
 * player's bar fetches that player's friend data and opens the friend information popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Support;

public class ChampionShipPanel : PanelBase {

    public UIDraggablePanel rankDragPanel;
    public GameObject rankGrid;
    public ChampionShipRankBar myRankBar;
    public GameObject rankBarPrefab;
    
    public ChampionShipInfoView infoView;

    IEnumerator Start()
    {
        while (SceneManager == null)
            yield return null;
    }

    public override void Show(params object[] param)
    {
        base.Show();
        // Only the ranking request goes through the loading popup; infoView.Init runs at once
        // without waiting for it.
        SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.GetEssenceDungeonRanking(1), onLoadCompleteRanking, onApiError);
        infoView.Init();
    }

    void onLoadCompleteRanking(RankingContainer result)
    {   
        StartCoroutine(SetRank(result));
    }

    /// <summary>
    /// Errors are only logged, and the return value goes back to the loading popup.
    /// </summary>
    bool onApiError(int code, string msg)
    {
        Debug.Log(code + " : " + msg);
        return false;
    }

    private IEnumerator SetRank(RankingContainer rank)
    {
        // Waiting one frame moves bar creation out of the request callback.
        yield return null;
        if (rank != null)
        {
            Player player = SessionUtil.FindPlayer();

            // Own rank bar is built locally from the session player with the answer's rank and score.
            Ranking myRank = new Ranking();
            myRank.level = (short)player.level;
            myRank.nickname = player.nickname;
            myRank.playerNum = player.playerNum;
            myRank.rank = rank.myRank;
            myRank.reviveCount = player.reviveCount;
            myRank.score = rank.scrore;
            myRankBar.SetRankBar(myRank, true);

            if (rank.rankings != null)
            {
                foreach (Ranking ranking in rank.rankings)
                {
                    // Each bar's button message is pointed at this panel, and the bar whose number
                    // matches the session player's is marked as the player's own.
                    ChampionShipRankBar bar = NGUITools.AddChild(rankGrid, rankBarPrefab).GetComponent<ChampionShipRankBar>();

                    UIButtonMessage btm = bar.GetComponent<UIButtonMessage>();

                    if (btm != null)
                    {
                        btm.target = gameObject;
                    }
                    bar.SetRankBar(ranking, player.playerNum == ranking.playerNum);
                }


                // The grid re-lays itself on its next update, and the scroll reset is skipped
                // while the drag panel is inactive.
                rankGrid.GetComponent<UIGrid>().repositionNow = true;

                if (rankDragPanel.gameObject.activeInHierarchy)
                {
                    rankDragPanel.ResetPosition();
                }
            }
        }
     }

    private void OnClickRankBar(UnityEngine.Object obj)
    {
        Zenrilin.Model.Player p = SessionUtil.FindPlayer();
        if (p != null && obj != null && obj is GameObject)
        {
            GameObject g = obj as GameObject;
            ChampionShipRankBar bar = g.GetComponent<ChampionShipRankBar>();
            // Bars without a positive player number and the player's own bar are ignored, so no
            // lookup is made for them.
            if (bar != null && bar.ranking != null && bar.ranking.playerNum > 0 && bar.ranking.playerNum != p.playerNum)
            {
                // Clicks stay disabled until onInformationFriend re-enables them.
                SceneManager.Instance.EnableClick(false, 0f);
                SceneManager.Instance.Popup("LoadingPopup").ShowProgress<FriendSearch>(ApiRequestFactory.FriendInfo(bar.ranking.playerNum), onInformationFriend, onApiError);
            }
        }

    }

    private void OnClickMyRecord()
    {
        SceneManager.Popup<ChampionShipRecordPopup>("ChampionShipRecordPopup").Show();
    }

    private void onInformationFriend(FriendSearch fs)
    {
        SceneManager.Instance.EnableClick(true, 0f);
        if (fs != null)
        {
            SceneManager.Instance.ShowPanel("FriendInformationPopup", new object[] { fs });
        }
    }

    private void OnClickReward()
    {
        SceneManager.Popup<ChampionShipRewardPopup>("ChampionShipRewardPopup").Show();
    }
}
