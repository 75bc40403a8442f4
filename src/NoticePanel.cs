/*
 * Lists notices either from a list passed to Show, as a popup, or page by page from the server
 * using lastNoticeNo as the cursor. Loaded results are only stored and flagged; Update builds the
 * panes on its next frame, adds up the read and total counts and scrolls to the first pane of each
 * later page. Pane clicks are also deferred: Update toggles the clicked pane, and on the following
 * frame it re-runs that pane's SetBackgroundLayer and repositions the table.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;
using LitJson;

public class NoticePanel : PanelBase {
	public UILabel noticeCountLabel;
	public UITable table;
	public GameObject noticePanePrefab;
	public GameObject moreNoticeButton;
	public GameObject dimBackground;
	public GameObject topCounter;
	
	private NoticeResult noticeResult;
	private List<Notice> noticeList;
	
	private bool popupMode = false;
	
	private bool updateNotice = false;
	
	private int noticeRead;
	private int noticeTotal;
	private int lastNoticeNo;
	
#region Actions	
	void Awake() {
		noticeRead = 0;
		noticeTotal = 0;
		lastNoticeNo = 0;
		
		if(moreNoticeButton != null) moreNoticeButton.SetActive(false);
		noticeList = new List<Notice>();
		// UITable sorts children by name, so the zero-padded names from AddNoticePane keep
		// insertion order.
		table.sorted = true;
	}
	
	public override void Show(params object[] param) {
		if(param != null && param.Length > 0) {
			// A first parameter of any other type leaves the panel in server mode.
			List<Notice> noticeList = param[0] as List<Notice>;
			if(noticeList != null) {
				noticeResult = new NoticeResult { notices = noticeList };
				popupMode = true;
			}
		}
		
		base.Show(param);
	}
	
	bool firstLoading = true;
	/// <summary>
	/// OnClickMore re-runs this to fetch the next page starting from lastNoticeNo.
	/// </summary>
	IEnumerator Start() {		
		while(SceneManager == null) yield return null;
		
		if(dimBackground != null) dimBackground.SetActive(popupMode);
		if(popupMode) {
			if(moreNoticeButton != null) moreNoticeButton.SetActive(false);
			if(topCounter != null) topCounter.SetActive(false);
			OnLoadNotice(noticeResult);
		} else {
			newPane = null;
			SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.NoticeList(lastNoticeNo), 
				(NoticeResult r) => OnLoadNotice(r));
		}
	}
	
	void OnLoadNotice(NoticeResult result) {
		if(firstLoading && !popupMode) moreNoticeButton.SetActive(true);
		// An empty page shows LAST_ARTICLE, hides the more button and keeps the previous
		// noticeResult.
		if(result.notices.Count <= 0) {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "LAST_ARTICLE");
			if(moreNoticeButton != null) moreNoticeButton.SetActive(false);
		} else {
			noticeResult = result;
			updateNotice = true;
		}
	}
	
	NoticePane newPane;
	NoticePane updatePane;
	NoticePane updatedPane;
	void Update() {
		if(updatedPane != null) {
			updatedPane.SetBackgroundLayer();
			updatedPane = null;
			table.Reposition();
		}
		if(updateNotice) UpdateNotice();
		if(updatePane != null) {
			updatePane.TogglePane();
			updatedPane = updatePane;
			updatePane = null;
		}
	}
	
	void UpdateNotice() {
		updateNotice = false;
		if(noticeResult == null || noticeResult.notices.Count <= 0) return;
		// Counts are added page by page, so pages reporting 3 and 2 read give 5.
		noticeRead += noticeResult.checkNoticeCount;
		noticeTotal += noticeResult.totalNoticeCount;
		UpdateCount();
		
		foreach(Notice notice in noticeResult.notices) {
			// After the loop this holds the num of the page's last notice, which is the cursor for
			// the next request.
			lastNoticeNo = notice.num;
			noticeList.Add(notice);
			AddNoticePane(notice);
		}
		
		table.Reposition();
		
		// The first load only clears firstLoading; later pages center on their first new pane with
		// a temporary ClickToCenter that removes itself when finished.
		if(newPane != null && !firstLoading) {
			var center = newPane.gameObject.AddComponent<ClickToCenter>();
			center.onFinished = () => {
				Destroy(center);
			};
			center.OnClick();
			newPane = null;
		} else {
			firstLoading = false;
		}
	}
	
	void AddNoticePane(Notice notice) {
		if(noticePanePrefab == null || table == null) return;
		
		GameObject obj = NGUITools.AddChild(table.gameObject, noticePanePrefab);
		// Count already includes this notice, so the seventh becomes @NoticePane007.
		obj.name = string.Format("@NoticePane{0:000}", noticeList.Count);
		
		var noticePane = obj.GetComponent<NoticePane>();
		noticePane.notice = notice;		
		noticePane.onClickPane = p => updatePane = p;
		noticePane.onClickButton = p => OnClickNoticeButton(p.notice);
		if(newPane == null) newPane = noticePane;
		obj.SetActive(true);
	}
	
	void UpdateCount() {
		noticeCountLabel.text = string.Format("{0} [ffffff]/ {1}", noticeRead, noticeTotal);
	}
	
	void OnClickMore() {
		StartCoroutine(Start());
	}
	
	void OnClickNoticeButton(Notice notice) {
		if(notice.urlType != null && !string.IsNullOrEmpty(notice.url)) {
			// MENU treats url as a scene name and LINK opens it externally; other types do
			// nothing.
			switch(notice.urlType.Value) {
			case NoticeUrlType.MENU:
				SceneManager.GoToScene(notice.url);
				break;
			case NoticeUrlType.LINK:
				Application.OpenURL(notice.url);
				break;
			}
		}
	}
#endregion
	
#region Events
#endregion
}
