/*
 * Fills one championship ranking row: the rank with a localized suffix, the nickname, and the
 * score with group separators, plus a star icon for the revive count. The player's own row is
 * drawn in green and also gets the highlight object unless myRankColorOnly is set.
 */
using UnityEngine;

public class ChampionShipRankBar : MonoBehaviour
{
    public Zenrilin.Model.Ranking ranking;
    public GameObject confirmationTag;
    public UILabel rankLabel;
    public UISprite starSprite;
    public UILabel nameLabel;
    public UILabel scorelabel;
    public GameObject myRankHighlight;
    private Color myColor;
    private Color defaultColor ;
    public bool myRankColorOnly;

    public void SetRankBar(Zenrilin.Model.Ranking rank, bool itsMe)
    {
        myColor = new Color(97.0f / 255, 238.0f / 255, 55.0f / 255);
        defaultColor = new Color(1, 1, 1);

        ranking = rank;
        rankLabel.text = ranking.rank.ToString()+Localization.Localize("RANK");
        nameLabel.text = ranking.nickname;
        scorelabel.text = ranking.score.ToString("N0");

        if (itsMe && !myRankColorOnly)
        {
            myRankHighlight.SetActive(true);
        }
        else
        {
            myRankHighlight.SetActive(false);
        }
        SetLabelColor(itsMe);

        // Only counts 1 to 5 have a star sprite, e.g. 3 uses icon_card_s_star_3; other counts hide
        // the star.
        if (ranking.reviveCount>0&&ranking.reviveCount<6)
        {
            starSprite.spriteName = "icon_card_s_star_" + ranking.reviveCount;
            starSprite.gameObject.SetActive(true);
        }else
        {
            starSprite.gameObject.SetActive(false);
        }
        // The row is always made active, so a bar that starts hidden appears once it is filled.
        confirmationTag.SetActive(true);
        gameObject.SetActive(true);
    }

    private void SetLabelColor(bool itsMe)
    {
        if (itsMe)
        {
            rankLabel.color = myColor;
            nameLabel.color = myColor;
            scorelabel.color = myColor;
        }else
        {
            rankLabel.color = defaultColor;
            nameLabel.color = defaultColor;
            scorelabel.color = defaultColor;
        }
    }
}
