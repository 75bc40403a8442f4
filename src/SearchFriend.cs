/*
 * Handles a nickname search box shown next to a friend recommendation list. Initialize clears the
 * input and shows or hides the object depending on whether a list is present and isSelected is
 * set. The search button raises onSearchNickname with the trimmed text.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;

public class SearchFriend : MonoBehaviour {
	public UIInput inputNickName;

	public event System.Action<string> onSearchNickname;
	private List<FriendRecommends> recommendList = null;
	private bool selected = false;

	public void Initialize(List<FriendRecommends> list)
	{
		inputNickName.text = string.Empty;
		recommendList = list;
		if (recommendList != null)
		{
			if (selected)
				gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void OnClickSearch()
	{
		string nick = inputNickName.text.Trim();
		// A nickname shorter than two characters after trimming opens an OK popup instead of
		// searching.
		if(string.IsNullOrEmpty(nick) || nick.Length < 2)
		{	
			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK,
							"FRD_SEARCH_NO_NICKNAME", null, null);
			return ;
		}

		if (onSearchNickname != null)
			onSearchNickname(nick);
	}

	private bool isNicknameOK(string nick)
	{
		string patt  = @"^[\uac00-\ud79f0-9a-zA-Z]{2,8}$";
		return System.Text.RegularExpressions.Regex.IsMatch(nick, patt);
	}

	public bool isSelected
	{
		get { return selected; }
		set { 
			selected = value;
			if (!selected)
				gameObject.SetActive(false);
		}
	}
}
