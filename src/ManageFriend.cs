/*
 * Shows friend and pending counts on the manage tab. Setting isSelected to false hides it, but
 * setting it to true does not show it; only Initialize shows it, and only while it is selected and
 * has data.
 */
using UnityEngine;
using Zenrilin.Util;

public class ManageFriend : MonoBehaviour {
	public const int MAX_FRIENDS = 30;
	
	public UILabel countFriendLabel;
	public UILabel countPendingLabel;
	private bool selected;

	private void Awake() {
		
	}
	
	/// <summary>
	/// A null list or a null player hides the tab whatever its selection.
	/// </summary>
	public void Initialize(Zenrilin.Model.FriendsList list) {
		var player = SessionUtil.FindPlayer();

        if (list != null && player != null)
        {
			countFriendLabel.text = string.Format("{0:N0}[cccccc]/{1:N0}", list.friendsCount, player.maxFriend);
			countPendingLabel.text = string.Format("{0:N0}", list.pendingCount);
            if (isSelected){
                gameObject.SetActive(true);
            }
        } else {
			gameObject.SetActive(false);
        }
    }

	public bool isSelected {
		get {
			return selected;
		}
		set {
			selected = value;
			if (!selected) {
				gameObject.SetActive(false);
			}
		}
	}
}
