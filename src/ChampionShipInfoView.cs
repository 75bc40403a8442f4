/*
 * Fills the championship info view with a target description and scores. Init hides every target
 * panel and picks a target type at random. It fills that type's labels with randomly chosen
 * levels, types, rarities, stages or gems, and sets both scores at random. It shows the
 * not-complete label when the standard score exceeds the current one, then activates the panel in
 * infoByTargets that matches the type.
 */
using UnityEngine;
using Zenrilin.Util;

public class ChampionShipInfoView : MonoBehaviour {

    Zenrilin.Model.ChampionShipTargetType targetType;

    public UILabel titleLabel;
    public UILabel conditionDescLabel;
    public UILabel standardScoreLabel;
    public UILabel currentScoreLabel;
    public UILabel notCompleteLabel;
    public System.Collections.Generic.List<GameObject> infoByTargets;
    public MonsterCard monsterCard;
    public UILabel monsterNameLabel;
    public UILabel monsterRarityLabel;
    public UILabel monsterLevelLabel;
    public UILabel monsterTypeLabel;
    public UISprite stagethemeSprite;
    public UILabel stageNumLabel;
    public UISprite gemSprite;
    public UILabel gemNameLabel;
    public UILabel gemLevelLabel;

    private Color nomalColor;
    private Color notApplicableColor;

    void Start()
    {

    }

    public void Init()
    {
        // Applicable values are shown in yellow, not-applicable ones in grey.
        nomalColor = new Color(255.0f / 255.0f, 218.0f / 255.0f, 13.0f / 255.0f);
        notApplicableColor = new Color(152.0f / 255.0f, 152.0f / 255.0f, 152.0f / 255.0f);
        Zenrilin.Model.Player p = SessionUtil.FindPlayer();
        foreach (GameObject g in infoByTargets)
        {
            g.SetActive(false);
        }
        int randomNumber;
        // randomNumber is 0 to 4. Folding it with % 3 and redrawing on 3 gives ordinal 0 with
        // chance 4/15, 1 with 7/15 and 2 with 4/15, so only the first three enum ordinals can be
        // chosen.
        randomNumber = UnityEngine.Random.Range(0, 5);
        if (randomNumber != 3)//3번 targettype 은 없음 
        {
            targetType = (Zenrilin.Model.ChampionShipTargetType)(randomNumber % 3);
        }
        else
        {
            targetType = (Zenrilin.Model.ChampionShipTargetType)UnityEngine.Random.Range(0, 3);
        }
        Debug.Log("@@@@@@@@@@ : " + targetType.ToString());
        switch (targetType)
        {
            case Zenrilin.Model.ChampionShipTargetType.MONSTER:
                titleLabel.text = Localization.Localize("MONSTER_HUNT");
                conditionDescLabel.text = Localization.Localize("MONSTER_ACHIEVE_DESC");
                // Integer Random.Range excludes its upper bound, so levels run 1 to 10 here and
                // gem levels 1 to 8 below.
                monsterLevelLabel.text = UnityEngine.Random.Range(1, 11).ToString();
                monsterLevelLabel.color = nomalColor;
                monsterNameLabel.text = Localization.Localize("NOT_APPLICABLE");
                monsterNameLabel.color = notApplicableColor;
                
                monsterTypeLabel.text = (UnityEngine.Random.Range(0, 2) == 0) ? Zenrilin.Model.MonsterType.FIGHTER.ToString() : Zenrilin.Model.MonsterType.WORKER.ToString();
                monsterTypeLabel.color = nomalColor;
                string star = Localization.Localize("STAR");
				// Rarity 1 to 5 is shown as that many stars, e.g. 3 gives three stars; 6 is shown
				// as not applicable.
				Zenrilin.Model.MonsterRarity rarity = (Zenrilin.Model.MonsterRarity)UnityEngine.Random.Range(1, 7);
				if((int)rarity < 6)
				{
					string starts = star;
					for(int i = 0; i < (int)rarity-1; i++)
					{
						starts += star; 
					}
					monsterRarityLabel.text = starts;
					monsterRarityLabel.color = nomalColor;
				}else
				{
					monsterRarityLabel.text = Localization.Localize("NOT_APPLICABLE");
					monsterRarityLabel.color = notApplicableColor;
				}
				break;
			case Zenrilin.Model.ChampionShipTargetType.STAGE_CLEAR:
				titleLabel.text = Localization.Localize("REQUIRE_STAGE_CLEAR");
				conditionDescLabel.text = Localization.Localize("STAGE_ACHEIVE_DESC");
				// Stage targets use the session player's tier for the theme sprite and a stage
				// number from 1 to 5, e.g. tier 2 can give 2-3.
				stagethemeSprite.spriteName = "theme"+p.tier;
				stageNumLabel.text = p.tier.ToString()+"-"+UnityEngine.Random.Range(1,6).ToString();
				break;
			case Zenrilin.Model.ChampionShipTargetType.STAGE_SCORE:
				titleLabel.text = Localization.Localize("REQUIRE_TOP_SCORE");
				conditionDescLabel.text = Localization.Localize("STAGE_SCORE_ACHEIVE_DESC");
				stagethemeSprite.spriteName = "theme"+p.tier;
				stageNumLabel.text = p.tier.ToString()+"-"+UnityEngine.Random.Range(1,6).ToString();
				break;
			case Zenrilin.Model.ChampionShipTargetType.GEM:
				titleLabel.text = Localization.Localize("GEM_COLLECT");
				conditionDescLabel.text = Localization.Localize("GEM_ACHIEVE_DESC");
				gemLevelLabel.text = UnityEngine.Random.Range(1,9).ToString();
				gemLevelLabel.color = nomalColor;
				gemNameLabel.text = Localization.Localize("NOT_APPLICABLE");
				gemNameLabel.color = notApplicableColor;
				gemSprite.spriteName = SpriteName.GetGemIconSpriteName(UnityEngine.Random.Range(1,11));
				gemSprite.gameObject.SetActive(true);
				break;
        }
		// Both scores run 1 to 499 and are compared by parsing the label text back; equal scores
		// count as complete.
		standardScoreLabel.text = UnityEngine.Random.Range(1, 500).ToString();
		currentScoreLabel.text = UnityEngine.Random.Range(1,500).ToString();
		if(System.Convert.ToInt32(standardScoreLabel.text) > System.Convert.ToInt32(currentScoreLabel.text))
		{
			notCompleteLabel.gameObject.SetActive(true);
		}else
		{
			notCompleteLabel.gameObject.SetActive(false);
		}
		
		// The panel index equals the target ordinal, so infoByTargets must hold at least three
		// entries in that order.
		infoByTargets[(int)targetType % 3].SetActive(true);
    }

}
