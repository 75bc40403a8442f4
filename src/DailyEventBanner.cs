/*
 * Shows a banner with the countdown, description and icon of the current daily event, refreshed
 * once a second from Constant.dailyEvent. The banner removes itself when there is no event or the
 * event has ended. Tapping it opens a confirm popup whose OK leads to the event's first scene.
 */
using UnityEngine;
using System;
using Zenrilin.Support;
using Zenrilin.Util;

public class DailyEventBanner : MonoBehaviour
{
    public GameObject childObject;  // banner
    public UILabel timeLabel;
    public UILabel descLabel;
    public UISprite iconSprite;

    void Awake()
    {
        childObject.SetActive(false);
        // The banner stays hidden until the first refresh, half a second later.
        InvokeRepeating("UpdateLabels", 0.5f, 1f);
    }

    void UpdateLabels()
    {
        if (Constant.dailyEvent == null)
        {
            CancelInvoke("UpdateLabels");
            Destroy(this.gameObject);
            return;
        }

        Zenrilin.Model.DailyEvent dailyEvent = Constant.dailyEvent;
        descLabel.text = Localization.Localize(string.Format("DAILY_EVENT_{0}", dailyEvent.eventType.ToString()));

        DateTime end = FunctionUtil.JavaTimeStampToDateTime(dailyEvent.eventEndDtm);
        TimeSpan delta = end - System.DateTime.Now;
        if (delta.Ticks <= 0)
        {
            print("event expired");
            CancelInvoke("UpdateLabels");
            Destroy(this.gameObject);
        }
        else
        {
            // With two hours and five minutes left, this reads "-02:05".
            timeLabel.text = string.Format("-{0:00}:{1:00}", delta.Hours, delta.Minutes);
        }

        iconSprite.spriteName = dailyEvent.spriteName;
        iconSprite.MakePixelPerfect();

        childObject.SetActive(true);
    }

    void onClickBanner()
    {
        // Taps do nothing without an event or while already inside its scene.
        if (Constant.dailyEvent == null || Constant.dailyEvent.inEventScene)
        {
            return;
        }

        Zenrilin.Model.DailyEvent dailyEvent = Constant.dailyEvent;
        SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, string.Format("DAILY_EVENT_{0}_POPUP", dailyEvent.eventType.ToString()), () =>
        {
            SceneManager.Instance.GoToScene(dailyEvent.eventScene[0]);
        }, null, Localization.Localize(string.Format("DAILY_EVENT_{0}_BTN", dailyEvent.eventType.ToString())));
    }
}
