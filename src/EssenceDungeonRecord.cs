/*
 * Builds the scrollable essence dungeon ranking list. SetRecord stores a RankingContainer, and one
 * frame later it builds the player's own bar under myRank and one bar per ranking under rankGrid,
 * then shows childObject. AddList can also be called on its own, as the entrance panel does for
 * friend rankings. ClearRecord removes only the grid bars, not the own-rank bar. Clicking another
 * player's bar fetches that player's info and opens the information popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;


public class EssenceDungeonRecord : MonoBehaviour
{
	public enum RecordDisplayType {OVERALL, ONLY_FRIEND};
	
	public GameObject childObject;
	
	public GameObject rankBarPrefab;
	
	public UIGrid rankGrid;
	
	public UIDraggablePanel dragPanel;
	
	public GameObject myRank;
	
	private RecordDisplayType recordDisplayType;
	private RankingContainer rankingContainer;


	void Awake()
	{
		// The content stays hidden until Initialize has both data and a player.
		childObject.SetActive(false);
		gameObject.SetActive(true);
	}
	
	public void SetRecord(RankingContainer result)
	{
		rankingContainer = result;
		StartCoroutine(Initialize());
	}
	
	public void ClearRecord()
	{
		// The true argument includes inactive bars, so hidden ones are removed too.
		foreach (EssenceDungeonRankBar bar in rankGrid.gameObject.GetComponentsInChildren<EssenceDungeonRankBar>(true))
		{
			Destroy(bar.gameObject);
		}
	}
	
	private IEnumerator Initialize()
	{
		yield return null;
		Player player = SessionUtil.FindPlayer();
		
		if (rankingContainer != null && player != null) {
			if (myRank != null) {
				// Removes the old own-rank bar, so repeated SetRecord calls leave a single one.
				foreach (EssenceDungeonRankBar bar in myRank.GetComponentsInChildren<EssenceDungeonRankBar>(true))
				{
					Destroy(bar.gameObject);
				}
				
				EssenceDungeonRankBar rankBar = NGUITools.AddChild(myRank, rankBarPrefab).GetComponent<EssenceDungeonRankBar>();
				rankBar.RankInfo = new EssenceDungeonRankBar.EssenceDungeonRankInfo {
					nickname = player.nickname, rank = rankingContainer.myRank, timeInSecond = rankingContainer.playTime, 
					score = rankingContainer.scrore, level = rankingContainer.level, myRankType = rankingContainer.myRankType,
					reviveCount = player.reviveCount
				};
			}
			
			
			AddList(rankingContainer.rankings);
			childObject.SetActive(true);
		}
	}
	
	public void AddList(List<Ranking> list)
	{
		if (list != null) {
			foreach (Ranking ranking in list)
			{
				EssenceDungeonRankBar rankBar = NGUITools.AddChild(rankGrid.gameObject, rankBarPrefab).GetComponent<EssenceDungeonRankBar>();
				UIButtonMessage m = rankBar.GetComponent<UIButtonMessage>();
				if (m != null) {
					// Sends the bar's button message to this object, where OnClickRankBar reads
					// the clicked GameObject.
					m.target = gameObject;
				}
				
				rankBar.RankInfo = new EssenceDungeonRankBar.EssenceDungeonRankInfo {
					nickname = ranking.nickname, rank = ranking.rank, timeInSecond = ranking.playTime, 
					score = ranking.score, level = ranking.level, playerNo = ranking.playerNum, reviveCount = ranking.reviveCount
				};
			}
			
			// NGUI lays out the grid children again on its next update.
			rankGrid.repositionNow = true;
			
			// ResetPosition runs only while the drag panel is active in the hierarchy.
			if (dragPanel.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("***********");
				dragPanel.ResetPosition();
			}
			
			
		}
	}
	
	private void OnClickRankBar(Object obj)
	{
		Player player = Zenrilin.Util.SessionUtil.FindPlayer();
		if (player != null && obj != null && obj is GameObject) {
			GameObject go = obj as GameObject;
			EssenceDungeonRankBar bar = go.GetComponent<EssenceDungeonRankBar>();
			
			// The own-rank bar is built without playerNo, and the player's own entry is excluded
			// by playerNum, so only other players open a popup.
			if (bar != null && bar.RankInfo != null && bar.RankInfo.playerNo > 0 && bar.RankInfo.playerNo != player.playerNum) {
                SceneManager.Instance.EnableClick(false);
				SceneManager.Instance.Popup(Constant.Popup.LoadingPopup).ShowProgress<FriendSearch>(ApiRequestFactory.FriendInfo(bar.RankInfo.playerNo), onInformationFriend, onErrorApi);
			}
		}
	}
	
	  private void onInformationFriend(FriendSearch fs) {
        SceneManager.Instance.EnableClick(true);
        if (fs != null) {
            SceneManager.Instance.ShowPanel("FriendInformationPopup", fs);
        }
    }
    
    /// <summary>
    /// On failure, input is re-enabled and no popup is shown.
    /// </summary>
    private bool onErrorApi(int code, string msg) {
        SceneManager.Instance.EnableClick(true);
        return false;
    }
}
