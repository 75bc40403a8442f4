using System;
using UnityEngine;

/// <summary>
/// The mailbox on the main screen. Show opens it; closing it tells the main screen whether mail
/// is left in it (OnClosePostbox), which sets the mailbox button's "new" tag.
/// </summary>
public class PostBox : MonoBehaviour
{
	/// <summary>
	/// Holds one entry per mail.
	/// </summary>
	public UIGrid mailGrid;

	public event Action<bool> OnClosePostbox;

	public void Show()
	{
		gameObject.SetActive(true);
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
