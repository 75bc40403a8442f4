/*
 * Runs the daily-reward screen. Show starts two coroutines at once. MainApiRequest fetches Home
 * and its daily reward for players who have finished the tutorial. Startup plays the animations
 * and polls the shared home and reward fields until that request fills them, then shows the reward
 * sequences and finally opens UIPanel with home. Restore runs Startup again with no parameter and
 * isFirst false, relying on the fields already loaded.
 */
using System.Collections;
using UnityEngine;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model.SmartAdvice;

public class RewardPanel : PanelBase
{
    public Animation mainAnimation;
    public string startupAnimationName;
    public string loopAnimationName;
    public RewardEnd rewardEnd;
    public RewardContinue rewardContinue;

    private Home home;
    private PlayerDailyReward reward;

    [System.Serializable]
    public class RewardLabel
    {
        public UILabel message;
        public UILabel rewardAmount;
        public GameObject gachaIcon;
        public GameObject nepIcon;
        public UILabel dayCount;
        public UILabel message1;
        public UILabel message3;
    }

    public override void Show(params object[] param)
    {
        // A string first parameter selects a mode such as "login", "tierupComplete" or
        // "Reincarnation"; any other first value means no mode.
        var parameter = param.Length > 0 && param[0] is string ? param[0] as string : null;
        base.Show(param);

        this.SceneManager.LoadComplete();

        StartCoroutine(MainApiRequest(parameter));
        StartCoroutine(Startup(parameter, true));
    }

    public override void Restore(object param)
    {
        base.Restore(null);
        StartCoroutine(Startup(null, false));
    }

    private IEnumerator MainApiRequest(string parameter)
    {
        var player = SessionUtil.FindPlayer();
        if (player != null && player.tutorialStatus == TutorialStatus.COMPLETE)
        {
            var isLogin = false;
            if (string.IsNullOrEmpty(parameter) == false && parameter == "login")
                isLogin = true;

            // The callback sets both shared fields that Startup waits on.
            yield return StartCoroutine(ApiRequestFactory.GetPlayerDailyRewawrd(isLogin).Send<Home>(
            r =>
            {
                home = r;
                reward = home.playerDailyReward;
            }, null, null));
        }
    }

    private static System.Collections.Generic.Dictionary<string, int> acn;

    private IEnumerator Startup(string parameter, bool isFirst)
    {
        var player = SessionUtil.FindPlayer();
        if (player == null)
        {
            this.SceneManager.ShowPanel("UIPanel", home);
        }

        if (string.IsNullOrEmpty(parameter) == false)
        {
            if (parameter == "login")
            {
                // Plays the startup animation once and waits until it ends before switching to the
                // looping animation.
                mainAnimation.wrapMode = WrapMode.Once;
                mainAnimation.Play(startupAnimationName);

                while (mainAnimation.isPlaying)
                {
                    yield return null;
                }
            }
            else if (parameter == "tierupComplete")
            {
                // The flag goes on the Home object that UIPanel later receives, so the coroutine
                // first waits for the request to fill home.
                while (home == null)
                    yield return null;

                home.tierUpComplete = true;
            }
            else if (parameter == "Reincarnation")
            {
                while (home == null)
                    yield return null;

                home.reincarnation = true;
            }
        }

        mainAnimation.wrapMode = WrapMode.Loop;
        mainAnimation.Play(loopAnimationName);

        // Players still in the tutorial skip the reward sequence: after the session check, UIPanel
        // opens and the coroutine stops. MainApiRequest makes no request for these players.
        if (player != null && player.tutorialStatus != TutorialStatus.COMPLETE)
        {
            yield return StartCoroutine(ApiRequestFactory.CheckSID().Send<bool>(
            r =>
            {

            }, null, null));

            this.SceneManager.ShowPanel("UIPanel", home);
            yield break;
        }

        while (reward == null)
        {
            yield return null;
        }

        // A broken attendance streak with a positive accumulated reward first plays rewardEnd and
        // hides it before the regular reward.
        if (reward.RewardType == DailyRewardType.BREAK_CONTINUE_ATTEND && 
            reward.accumulateReward != null && reward.accumulateReward.amount > 0)
        {
            yield return StartCoroutine(rewardEnd.Show(this.reward));
            rewardEnd.Hide();
        }

        if (reward.RewardType != DailyRewardType.ALREADY_TODAY_REWARDED)
        {
            Debug.Log(reward.RewardType);
            yield return StartCoroutine(rewardContinue.Show(this.reward, isFirst));

            // The callback is set before SmartAdviceOnAny. If advice for RESERVED_4 appears,
            // UIPanel opens when that advice closes; if none appears, UIPanel opens immediately.
            this.SceneManager.onCloseSmartAdviceGameObject = (advice) =>
            {
                this.SceneManager.ShowPanel("UIPanel", home);
            };

            if (this.SceneManager.SmartAdviceOnAny(CheckPoint.RESERVED_4) == false)
            {
                this.SceneManager.ShowPanel("UIPanel", home);
            }

            if (rewardContinue != null && rewardContinue.gameObject != null)
            {
                rewardContinue.Hide();
            }

        }
        else
        {
            this.SceneManager.ShowPanel("UIPanel", home);
        }
    }
}
