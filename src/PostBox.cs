using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// The mailbox on the main screen. Show opens it and loads the player's mail; taking an entry
/// receives that mail (its money comes with the answer's player, its baits with its modifyData).
/// Closing it tells the main screen whether mail is left in it (OnClosePostbox), which sets the
/// mailbox button's "new" tag.
/// </summary>
public class PostBox : MonoBehaviour
{
	/// <summary>
	/// Holds one entry per mail.
	/// </summary>
	public UIGrid mailGrid;
	public GameObject mailPrefab;

	public event Action<bool> OnClosePostbox;

	public void Show()
	{
		gameObject.SetActive(true);

		for (int i = mailGrid.transform.childCount - 1; i >= 0; i--)
		{
			NGUITools.Destroy(mailGrid.transform.GetChild(i).gameObject);
		}
		SceneManager.Instance.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.GetMailboxList(), OnLoadMailbox, OnApiError);
	}

	void OnLoadMailbox(MailboxList list)
	{
		if (list == null || list.mailboxList == null)
		{
			return;
		}

		foreach (MailboxItem item in list.mailboxList)
		{
			PostBoxMail mail = NGUITools.AddChild(mailGrid.gameObject, mailPrefab).GetComponent<PostBoxMail>();
			UIButtonMessage button = mail.GetComponent<UIButtonMessage>();
			button.target = gameObject;
			button.functionName = "OnClickMail";
			mail.SetMail(item);
		}
		mailGrid.repositionNow = true;
	}

	void OnClickMail(GameObject go)
	{
		PostBoxMail mail = go.GetComponent<PostBoxMail>();
		SceneManager.Instance.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.ReceiveMailbox(mail.item.mailboxNum), o =>
		{
			NGUITools.Destroy(mail.gameObject);
			mailGrid.repositionNow = true;
		}, OnApiError);
	}

	bool OnApiError(int code, string msg)
	{
		return false;
	}

	void Close()
	{
		gameObject.SetActive(false);

		if (OnClosePostbox != null)
		{
			OnClosePostbox(LeftMail());
		}
	}

	bool LeftMail()
	{
		if (mailGrid == null)
		{
			return false;
		}

		for (int i = 0; i < mailGrid.transform.childCount; i++)
		{
			if (mailGrid.transform.GetChild(i).gameObject.activeSelf)
			{
				return true;
			}
		}
		return false;
	}

	private void OnClickClose()
	{
		Close();
	}

	private void OnBackButtonPressed()
	{
		Close();
	}
}
