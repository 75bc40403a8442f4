/*
 * Shows a sliding notification for either an unconfirmed achievement or a completed daily mission.
 * Each setter fills the shared labels and shows only the matching icon. Show slides the pane in
 * and starts a timed sequence: it plays a sound, reports to onClosePane, then slides the pane back
 * and destroys it.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using System;

public class AchievementPopupPane : MonoBehaviour {

    public UILabel level;
    public UILabel names;
    public UILabel amount;
    public GameObject nepIcon;
    public GameObject gachaIcon;
    public UISprite achievementIcon;
    public UISprite missionIcon;
	public TweenPosition tweenPosition;
    public AudioClip effectSound;

    Zenrilin.Model.UnConfirmAchievement achievement;
    Zenrilin.Model.PlayerDailyMission mission;
    public Action<AchievementPopupPane> onClosePane;

    public Zenrilin.Model.UnConfirmAchievement UnConfirmAchievement
    {
        get{ return achievement;}
        set
        {
            achievement = value;
            NGUITools.SetActive(nepIcon, achievement.RewardMoneyType == MoneyType.NEP);
            NGUITools.SetActive(gachaIcon, achievement.RewardMoneyType == MoneyType.GATCHAR_POINT);
            level.text = string.Format("Lv.{0}", achievement.level);
            NGUITools.SetActive(level.gameObject, achievement.level > 0);

			names.text = achievement.name;
			// N0 adds group separators, e.g. 12345 is shown as 12,345.
			amount.text = string.Format("{0:N0}", achievement.rewardAmount);
			
			achievementIcon.spriteName = SpriteName.AchievementSpriteName(achievement.achievementNum);
			achievementIcon.gameObject.SetActive(true);
			missionIcon.gameObject.SetActive(false);
        }
    }

    public Zenrilin.Model.PlayerDailyMission dailyMission
    {
        get{ return mission;}
        set
        {
            mission = value;
            nepIcon.SetActive(false);
            gachaIcon.SetActive(false);
            level.gameObject.SetActive(false);

			names.text = mission.name;
			amount.text = string.Format("{0} Point", mission.rewardPoint);
			missionIcon.spriteName = string.Format ("mission_{0}", dailyMission.iconNum);
			
			achievementIcon.gameObject.SetActive(false);
			missionIcon.gameObject.SetActive(true);
        }
    }

    public void Show (float delay=0f)
    {   
        if(tweenPosition == null){
            return;
        }
    	// The tween runs from the current local position to x = -8, keeping y and z, so the pane
    	// slides horizontally.
    	tweenPosition.from = new Vector3(transform.localPosition.x,transform.localPosition.y,transform.localPosition.z);
    	tweenPosition.to = new Vector3(-8f,transform.localPosition.y,transform.localPosition.z);
    	tweenPosition.delay = delay;
    	gameObject.SetActive(true);
        tweenPosition.Play(true);
        // The waits in WaitAndClose count from this call, not from the end of the tween delay.
        StartCoroutine(WaitAndClose());
    }

    IEnumerator WaitAndClose()
    {
        yield return new WaitForSeconds(0.5f);
        if(effectSound != null){
            NGUITools.PlaySound(effectSound);
        }

        // onClosePane fires 1.5 s after Show. The pane stays another 2 s, then plays the tween
        // backwards and destroys itself when the tween finishes.
        yield return new WaitForSeconds(1f);
        if(onClosePane != null){
            onClosePane(this);
        }

        yield return new WaitForSeconds(2f);
        tweenPosition.onFinished = (tween) => { Destroy(gameObject);};
        tweenPosition.Play(false);
    }
}
