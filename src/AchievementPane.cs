/*
 * Displays one achievement as a collapsible list row. Assigning the Achievement property fills the
 * labels, icons and progress bar from the model, builds a detail icon per AchievementDetail, and
 * leaves the row collapsed. OnToggle only flips isOpened and sets needUpdate. The next Update then
 * applies the expanded or collapsed size, background sprite and detail layer, and raises
 * OnReposition so the owning table can re-lay rows whose height changed. SetActive shows the row
 * only when its achieved flag matches the requested filter.
 */
using UnityEngine;
using Zenrilin.Model;
using System;

public class AchievementPane : MonoBehaviour
{
    public GameObject ribon;
    public Description description;
    public Reward reward;
    public ProgressBar progressBar;
    public Icon icon;
    public DetailIcon detailIcons;
    public UISprite bgSprite;

    private Zenrilin.Model.Achievement achievement;
    public bool isOpened = false;
    private bool needUpdate = false;

    public Zenrilin.Model.Achievement Achievement
    {
        get { return achievement; }
        set
        {
            achievement = value;
            description.name.text = achievement.name;
            description.description.text = achievement.description;

            NGUITools.SetActive(ribon, achievement.almostComplete);

            icon.label.text = string.Format("Lv.{0}", achievement.level);
            // Level 0 hides the level label, so achievements without levels show no "Lv.0".
            NGUITools.SetActive(icon.label.gameObject, achievement.level > 0);

            NGUITools.SetActive(reward.nepIcon, achievement.RewardMoneyType == MoneyType.NEP);
            NGUITools.SetActive(reward.gachaIcon, achievement.RewardMoneyType == MoneyType.GATCHAR_POINT);
            reward.label.text = string.Format("{0}", achievement.rewardAmount);

            // One-shot and already achieved entries show no progress: the bar is hidden and the
            // description is moved down into its space.
            if (achievement.ViewType == AchievementViewType.SINGLE_ONCE || achievement.achieved)
            {
                RepositionProgressBar();
            }
            else
            {
                // Progress is accumulated over required, e.g. 3 and 10 give the label 3/10 and
                // slider 0.3. The ratio is skipped when the required count is 0 to avoid dividing
                // by zero, which leaves the slider at its prefab value.
                progressBar.label.text = string.Format("{0}/{1}", achievement.accumulateCount, achievement.clearedCount);
                if (achievement.clearedCount != 0)
                    progressBar.slider.sliderValue = (float)achievement.accumulateCount / (float)achievement.clearedCount;
            }

            // Detail icons are appended to the grid, and nothing here removes earlier ones, so the
            // grid holds one icon per detail only if the setter runs once per pane.
            foreach (AchievementDetail detail in achievement.achievementDetails)
            {
                AddDetailPanel(detail);
            }

            // The grid is laid out before the detail layer is hidden, and the row always starts
            // collapsed to match isOpened being false.
            detailIcons.grid.Reposition();
            NGUITools.SetActive(detailIcons.layer, false);
            isOpened = false;
            
            // Background sprites pair up as ui_award0/ui_award1 for achieved rows
            // (collapsed/expanded) and ui_award2/ui_award3 for the rest. The greyed text colours
            // are set only for achieved rows.
            if (achievement.achieved) {
            	bgSprite.spriteName = "ui_award0";
            	description.name.color = new Color(0.8f, 0.8f, 0.8f);
            	description.description.color = new Color(0.6f, 0.6f, 0.6f);
            }else {
            	bgSprite.spriteName = "ui_award2";
            }
            icon.icon.spriteName = SpriteName.AchievementSpriteName(achievement.num);
        }
    }

    private void AddDetailPanel(AchievementDetail detail)
    {
        AchievementDetailIcon icon = NGUITools.AddChild(detailIcons.grid.gameObject, detailIcons.iconPrefab).GetComponent<AchievementDetailIcon>();
        icon.AchievementDetail = detail;
    }

    private void RepositionProgressBar()
    {
        NGUITools.SetActive(progressBar.layer, false);

        description.layer.transform.localPosition = new Vector3(0f, -12f, 0f);
    }

    void Update()
    {
        // Layout changes are deferred to the frame after OnToggle and applied once. The expanded
        // height is 188 against 108 collapsed, and the BoxCollider is resized with the sprite so
        // the click area matches.
        if (needUpdate)
        {
            if (isOpened)
            {
                bgSprite.transform.localScale = new Vector3(600f, 188f, 1f);
                GetComponent<BoxCollider>().size = new Vector3(600f, 188f, 1f);
            	if (achievement.achieved) {
            		bgSprite.spriteName = "ui_award1";
            	}else {
            		bgSprite.spriteName = "ui_award3";
            	}
            	
                NGUITools.SetActive(detailIcons.layer, true);
            }
            else
            {
                bgSprite.transform.localScale = new Vector3(600f, 108f, 1f);
                GetComponent<BoxCollider>().size = new Vector3(600f, 108f, 1f);
                if (achievement.achieved) {
            		bgSprite.spriteName = "ui_award0";
            	}else {
            		bgSprite.spriteName = "ui_award2";
            	}
                // Resetting the detail drag panel before hiding it makes the next expansion start
                // from its reset scroll position.
                detailIcons.dragPanel.ResetPosition();
                NGUITools.SetActive(detailIcons.layer, false);
            }

            if (OnReposition != null)
            {
                OnReposition(gameObject, EventArgs.Empty);
            }

            needUpdate = false;
        }
    }

    public void OnToggle()
    {
        // Only MULTIPLE rows expand; other rows ignore the toggle, so their layout never changes.
        if (achievement != null && achievement.ViewType == AchievementViewType.MULTIPLE)
        {
            needUpdate = true;
            isOpened = !isOpened;
        }
    }

    public void SetActive(bool complete)
    {
        // With complete true only achieved rows stay visible, and with false only unachieved ones.
        // A pane with no achievement is left as it is.
        if (achievement != null)
            NGUITools.SetActive(gameObject, achievement.achieved == complete);
    }

    [Serializable]
    public class Description
    {
        public GameObject layer;
        public UILabel name;
        public UILabel description;
    }

    [Serializable]
    public class Reward
    {
        public GameObject nepIcon;
        public GameObject gachaIcon;
        public UILabel label;
    }

    [Serializable]
    public class ProgressBar
    {
        public GameObject layer;
        public UILabel label;
        public UISlider slider;
    }

    [Serializable]
    public class Icon
    {
        public UILabel label;
        public UISprite icon;
    }

    [Serializable]
    public class DetailIcon
    {
        public GameObject layer;
        public UIDraggablePanel dragPanel;
        public UIGrid grid;
        public GameObject iconPrefab;
    }

    public event EventHandler OnReposition;
}
