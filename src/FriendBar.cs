/*
 * Renders one row of a friend list from a Friends record and turns the row's button presses into
 * events. SetFriendInfo must run before any click has an effect: it stores the record that the
 * click handlers test, and it sets the background, labels and button visibility from the record's
 * status, last-update timestamp and leftTime. Listeners subscribe to the four public events and
 * get this bar back, from which they can read friend.
 */
using UnityEngine;
using System;
using Zenrilin.Model;
using Zenrilin.Util;

public class FriendBar : MonoBehaviour
{
    public Color pendingColor;
    public Color deletedColor;
    public Color normalColor;

    public UISprite backgroundSprite;

    public UILabel nicknameLabel;
    public UILabel friendTypeLabel;
    public UILabel connectTimeLabel;
    public UILabel starLabel;

    public GameObject deleteButton;
    public GameObject confirmButton;
    public GameObject infoButton;
    public GameObject sendGachaButton;
    public GameObject noButton;

    public UILabel normalButtonLabel;
    public UILabel noButtonLabel;

    public Friends friend;

    /// <summary>
    /// Tints for the friend-type label, chosen by status in SetFriendInfo: type1 for DELETING,
    /// type2 for PENDING and REQUESTING, and type3 for NORMAL.
    /// </summary>
    Color type1 = new Color(184f / 255f, 78f / 255f, 9f / 255f, 255f);
    Color type2 = new Color(9f / 255f, 133f / 255f, 184f / 255f, 255f);
    Color type3 = new Color(184f / 255f, 150f / 255f, 9f / 255f, 255f);

    public event System.Action<FriendBar> onClickInformation;
    public event System.Action<FriendBar> onClickDelete;
    public event System.Action<FriendBar> onClickConfirm;
    public event System.Action<FriendBar> onClickSendGacha;

    public void SetFriendInfo(Friends value)
    {
        friend = value;

        // A status outside these cases leaves both colors as they were, so a reused bar keeps the
        // previous friend's colors.
        switch (friend.status)
        {
            case FriendStatus.DELETING:
                backgroundSprite.color = deletedColor;
                friendTypeLabel.color = type1;
                break;
            case FriendStatus.PENDING:
            case FriendStatus.REQUESTING:
                backgroundSprite.color = pendingColor;
                friendTypeLabel.color = type2;
                break;
            case FriendStatus.NORMAL:
                backgroundSprite.color = normalColor;
                friendTypeLabel.color = type3;
                break;
        }

        nicknameLabel.text = friend.nickname;
        friendTypeLabel.text = Localization.Localize(friend.recommend ? "FRD_TYPE_RECOMMENDER" : "FRD_TYPE_NORMAL");
        // The revive marker is written only for counts 1 to 5; otherwise the label keeps whatever
        // text it already had.
        if (starLabel != null && friend.reviveCount > 0 && friend.reviveCount < 6)
        {
            starLabel.text = "[R" + friend.reviveCount + ":]";
        }

        // A negative updateDtm shows the unknown-time text. A timestamp in the future, or one
        // under a minute old, reads as now.
        if (friend.updateDtm >= 0)
        {
            DateTime lastDateTime = FunctionUtil.JavaTimeStampToDateTime(value.updateDtm);
            TimeSpan time = DateTime.Now - lastDateTime;
            if (time.Ticks <= 0 || time.TotalSeconds <= 60)
            {
                connectTimeLabel.text = Localization.Localize("FRD_TIME_NOW");
            }
            else if (time.Days > 0)
            {
                // One day or more shows whole days plus leftover hours and drops the minutes. For
                // example, 2 days 5 hours 10 minutes gives 2 day, 5 hour, then the FRD_TIME_DESC
                // suffix.
                connectTimeLabel.text = string.Format("{0}{1} {2}", string.Format("{0:N0}{1} ", Mathf.FloorToInt((float)time.TotalDays), Localization.Localize("FRD_TIME_DAY")), string.Format("{0}{1}", time.Hours, Localization.Localize("FRD_TIME_HOUR")), Localization.Localize("FRD_TIME_DESC"));
            }
            else
            {
                // Under a day, whole hours appear only when there is at least one, followed by
                // leftover minutes. For example, 90 minutes gives 1 hour 30 min, and 45 minutes
                // gives just 45 min.
                connectTimeLabel.text = string.Format("{0}{1} {2}",
                    (time.TotalHours >= 1 ? string.Format("{0:N0}{1} ", Mathf.FloorToInt((float)time.TotalHours), Localization.Localize("FRD_TIME_HOUR")) : string.Empty),
                    string.Format("{0}{1}", time.Minutes, Localization.Localize("FRD_TIME_MIN")),
                    Localization.Localize("FRD_TIME_DESC"));
            }
        }
        else
        {
            connectTimeLabel.text = Localization.Localize("FRD_TIME_UNKNOWN");
        }

        // These are the default button states by status. For NORMAL, the block below overrides the
        // gacha and no buttons based on leftTime. REQUESTING keeps the confirm button but gets no
        // label text below.
        deleteButton.SetActive(!(friend.status == FriendStatus.DELETING));
        sendGachaButton.SetActive(friend.status == FriendStatus.NORMAL);
        noButton.SetActive(friend.status == FriendStatus.NORMAL);
        confirmButton.SetActive(!(friend.status == FriendStatus.NORMAL));

        if (friend.status == FriendStatus.NORMAL)
        {
            noButton.SetActive(friend.leftTime > 0);
            sendGachaButton.SetActive(friend.leftTime <= 0);
            if (friend.leftTime > 0)
            {
                // leftTime is read as minutes, so 125 becomes 2 hour 5 min on the no button, which
                // replaces the send button until leftTime reaches 0.
                TimeSpan time = TimeSpan.FromMinutes(friend.leftTime);
                noButtonLabel.text = string.Format("{0}{1}",
                (time.TotalHours >= 1 ? string.Format("{0:N0}{1} ", Mathf.FloorToInt((float)time.TotalHours), Localization.Localize("FRD_TIME_HOUR")) : string.Empty),
                    string.Format("{0}{1}", time.Minutes, Localization.Localize("FRD_TIME_MIN")));
            }
        }
        else if (friend.status == FriendStatus.DELETING)
        {
            normalButtonLabel.text = Localization.Localize("FRD_CONFIRM_DELETE");
        }
        else if (friend.status == FriendStatus.PENDING)
        {
            normalButtonLabel.text = Localization.Localize("FRD_ACCEPT_FRIEND");
        }
    }

    /// <summary>
    /// Each click handler does nothing until SetFriendInfo has set friend, and it raises nothing
    /// when no listener is subscribed.
    /// </summary>
    private void onClickInfoButton()
    {
        if (friend != null)
        {
            if (onClickInformation != null) onClickInformation(this);
        }
    }

    private void onClickDeleteButton()
    {
        if (friend != null)
        {
            if (onClickDelete != null) onClickDelete(this);
        }
    }

    private void onClickConfirmButton()
    {
        if (friend != null)
        {
            if (onClickConfirm != null) onClickConfirm(this);
        }
    }

    private void onClickSendButton()
    {
        if (friend != null)
        {
            if (onClickSendGacha != null) onClickSendGacha(this);
        }
    }
}
