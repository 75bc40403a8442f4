/*
 * Renders one notice row that can expand to show its body. Assigning notice fills the labels,
 * shows the more button only when urlType is set, repositions the table and sizes the background.
 * TogglePane flips the open state and redraws, and clicks are passed to the owner through
 * onClickPane and onClickButton.
 */
using UnityEngine;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;

public class NoticePane : MonoBehaviour {
	public UILabel title;
	public UILabel body;
	public UILabel dateTime;
	public UILabel read;
	
	public UISprite bgSprite;
	public GameObject contentLayer;
	public UIImageButton moreButton;
	
	public UITable table;
	
	public System.Action<NoticePane> onClickPane;
	public System.Action<NoticePane> onClickButton;
	private Notice mNotice;
	private bool isOpened;
	

    void Awake()
    {
    }

	public Notice notice {
		get { return mNotice; }
		set {
			mNotice = value;
			title.text = mNotice.title;
			body.text = mNotice.content;
			// Read notices get gray body text (172 of 255 per channel), unread ones black.
			body.color = mNotice.confirmed ? new Color(172f/255f, 172f/255f, 172f/255f, 255f/255f) : Color.black;
			dateTime.text = FunctionUtil.JavaTimeStampToDateTime(mNotice.createDtm).ToString("yyyy-MM-dd HH:mm");
			read.text = Localization.Localize(mNotice.confirmed ? "NOTICE_DISPLAY_READ" : "NOTICE_DISPLAY_NOT_READ");
			NGUITools.SetActive(moreButton.gameObject, mNotice.urlType != null);		
				
			table.Reposition();
			SetBackgroundLayer();
		}
	}
	
	public void SetBackgroundLayer() {
		if(mNotice == null) return;
		
		// Four sprites cover read or unread crossed with open or closed.
		if(isOpened) {
			if(mNotice.confirmed) bgSprite.spriteName = "ui_award1";
			else bgSprite.spriteName = "ui_award3";
			contentLayer.SetActive(true);
			var bounds = NGUIMath.CalculateRelativeWidgetBounds(contentLayer.transform);			
			// Open height is 108+80-20 plus the content height, so content 100 tall gives 268;
			// closed rows stay at 108.
			bgSprite.transform.localScale = new Vector3(600f, 108f+80f+bounds.size.y-20f, 1f);
		} else {
			if(mNotice.confirmed) bgSprite.spriteName = "ui_award0";
			else bgSprite.spriteName = "ui_award2";
			contentLayer.SetActive(false);
			bgSprite.transform.localScale = new Vector3(600f, 108f, 1f);
		}
	}
	
	public bool TogglePane() {
		isOpened = !isOpened;
		SetBackgroundLayer();
		return isOpened;
	}
#region Actions
	void OnClickPane() {
		if(onClickPane != null) {
			onClickPane(this);
		}
	}
	
	void OnClickGo() {
		// Ignores the button when no notice or no link type is set.
		if(mNotice == null || mNotice.urlType == null) return;
		if(onClickButton != null) {
			onClickButton(this);
		}
	}
#endregion

#region Events
#endregion
}
