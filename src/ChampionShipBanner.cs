/*
 * Shows a championship banner with a countdown. Start lays out the title icons, remaining time and
 * info button for either the championship scene or any other scene. While the event is open, it
 * calls UpdateTowerLeftTime five times a second. Each call lets ChampionshipInfomation subtract
 * the whole seconds that have passed, and redraws the label when that reports an update. Once time
 * runs out or no player is found, status moves to CLOSED.
 */
using UnityEngine;
using System;

public class ChampionShipBanner : MonoBehaviour
{
    public bool isChampionShipScene = false;
    public UILabel remainTime;
    public UILabel progressLabel;
    public GameObject championshipInfoButton;
    public System.Collections.Generic.List<GameObject> titleIcons;
    private SimpleOpenCloseStatus status;
    private ChampionshipInfomation info;

    private void Start()
    {
        //TestCode
        info = new ChampionshipInfomation();
        // The countdown starts at 20 seconds and open, so the repeating update is always
        // scheduled.
        info.leftSeconds = 20;
        info.open = true;
        status = SimpleOpenCloseStatus.OPEN;
        // titleIcons needs at least two entries. Inside the championship scene the second icon is
        // shown and the time is moved further right.
        if (isChampionShipScene)
        {
            titleIcons[0].transform.localPosition = new Vector3(-209, -15, 0);
            titleIcons[1].SetActive(true);
            remainTime.transform.parent.transform.localPosition = new Vector3(345, 1.41f, -5);
            championshipInfoButton.SetActive(false);
        }
        else
        {
            titleIcons[0].transform.localPosition = new Vector3(-127, 5, 0);
            titleIcons[1].SetActive(false);
            remainTime.transform.parent.transform.localPosition = new Vector3(212, 1.41f, -5);
            championshipInfoButton.SetActive(true);
        }
        if (info.open)
        {
            // The method is invoked by name, so renaming UpdateTowerLeftTime stops the countdown
            // without any compile error.
            InvokeRepeating("UpdateTowerLeftTime", 0, (float)0.2);
        }
    }

    private void UpdateTowerLeftTime()
    {
        Zenrilin.Model.Player p = Zenrilin.Util.SessionUtil.FindPlayer();

        if (info.open && p != null && info.leftSeconds > 0)
        {
            if (info.UpdateLeftSeconds())
            {
                remainTime.text = info.GetTimeString();
            }
        }
        else if (status == SimpleOpenCloseStatus.OPEN)
        {
            status = SimpleOpenCloseStatus.CLOSED;
        }
    }

    private void GoToChampionShip()
    {
        SceneManager.Instance.GoToScene("championShip", null);
    }

    public class ChampionshipInfomation
    {
        public int leftSeconds = 0;
        public bool open = false;

        public float timeLastUpdated = 0f;

        public bool UpdateLeftSeconds()
        {
            if (leftSeconds > 0)
            {
                // The first call only records the start time. Later calls subtract the whole
                // seconds elapsed (e.g. 1.4 s subtracts 1) and restart timing from now, so the 0.4
                // s is not carried forward.
                if (timeLastUpdated == 0f)
                {
                    timeLastUpdated = Time.realtimeSinceStartup;
                    return true;
                }
                else if (Time.realtimeSinceStartup - timeLastUpdated >= 1f)
                {
                    leftSeconds -= Mathf.FloorToInt(Time.realtimeSinceStartup - timeLastUpdated);
                    if (leftSeconds <= 0)
                    {
                        open = false;
                    }
                    timeLastUpdated = Time.realtimeSinceStartup;
                    return true;
                }
            }
            return false;
        }

        public string GetTimeString()
        {
            if (leftSeconds <= 0)
            {
                return "-00:00";
            }
            TimeSpan time = TimeSpan.FromSeconds(leftSeconds);
            // Under an hour the text is minutes:seconds, e.g. 125 gives -2:05. From an hour on it
            // is hours:minutes, e.g. 3725 gives -1:02.
            if (time.TotalMinutes < 60.0)
            {
                return string.Format("-{0}:{1:00}", Mathf.FloorToInt((float)time.TotalMinutes), time.Seconds);
            }
            else
            {
                return string.Format("-{0}:{1:00}", Mathf.FloorToInt((float)time.TotalHours), time.Minutes);
            }
        }
    }

    public enum SimpleOpenCloseStatus
    {
        OPEN,
        CLOSED
    }
}
