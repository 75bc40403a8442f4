/*
 * Lets the player pick a different combat deck mid-battle and compares its stats with the deck in
 * use. SetDeck fills the Ingame_Deck list from the inventory and selects the current deck. Each
 * Ingame_Deck tap calls Select, which enables OK only for a different deck, reruns
 * CompareBeforeDeck and unselects the rest. CompareBeforeDeck builds a PlayerCombatStat for the
 * selected and current decks and colours four bars (HP, attack power, critical rate, critical
 * factor) by their difference. ChangeDeckOk hands the choice to the manager, while
 * ChangeDeckCancel closes the panel and resumes play.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;
using Zenrilin.Util;

public class Ingame_DeckChangePanel : MonoBehaviour
{
    public CombatPlayManager gameManager;
    public List<Ingame_Deck> deckList;
    public List<Ingame_DeckChangeSkillInfo> skillInfoList;
    /// <summary>
    /// Deck chosen in the list, written by Ingame_Deck.Selected and by Select.
    /// </summary>
    public DeckType selectDeckType;
    /// <summary>
    /// Deck in use when the panel was filled. OK stays disabled while selectDeckType equals it.
    /// </summary>
    public DeckType currentDeckType;
    public UIImageButton okButton;
    public UIImageButton cancelButton;

    /// <summary>
    /// Both stats are rebuilt on each comparison. SetCompareNormal reads selectedStat, so it
    /// depends on CompareBeforeDeck having assigned it.
    /// </summary>
    private PlayerCombatStat selectedStat;
    private PlayerCombatStat currentStat;

    public UISlider hpSlider;
    public UISprite hpBgSprite;
    public UILabel hpLabel;
    public UILabel hpChangeslabel;

    public UISlider apSlider;
    public UISprite apBgSprite;
    public UILabel apLabel;
    public UILabel apChangeslabel;

    public UISlider critRateSlider;
    public UISprite critRateBgSprite;
    public UILabel critRateLabel;
    public UILabel critRateChangeslabel;

    public UISlider critFactorSlider;
    public UISprite critFactorBgSprite;
    public UILabel critFactorLabel;
    public UILabel critFactorChangeslabel;

    /// <summary>
    /// Plus colours mark a selected deck that is higher, minus colours one that is lower, and
    /// normal colours no difference. Minus has no background colour of its own and uses the normal
    /// one.
    /// </summary>
    private Color plusForeColor;

    private Color plusBgColor;
    private Color plusLabelColor;
    private Color minusForeColor;
    private Color minusLabelColor;
    private Color nomalForeColor;
    private Color nomalBgColor;

    private void Start()
    {
        // Channels are written as 0–255 values divided by 255 to fit Unity's 0–1 colour range.
        plusForeColor = new Color(189 / 255f, 14 / 255f, 14 / 255f);        //빨간색
        plusBgColor = new Color(255 / 255f, 152 / 255f, 152 / 255f);
        plusLabelColor = new Color(141 / 255f, 0 / 255f, 0 / 255f);

        minusForeColor = new Color(39 / 255f, 106 / 255f, 238 / 255f);      //파란색
        minusLabelColor = new Color(68 / 255f, 97 / 255f, 204 / 255f);

        nomalForeColor = new Color(64 / 255f, 64 / 255f, 64 / 255f);
        nomalBgColor = new Color(180 / 255f, 180 / 255f, 180 / 255f);

        SetCompareNormal();
    }

    /// <summary>
    /// Puts all four bars at full with neutral colours and empty change text.
    /// </summary>
    private void SetCompareNormal()
    {
        hpSlider.foreground.gameObject.GetComponent<UISprite>().color = nomalForeColor;
        hpBgSprite.color = nomalBgColor;
        hpSlider.sliderValue = 1;
        hpChangeslabel.text = string.Empty;

        apSlider.foreground.gameObject.GetComponent<UISprite>().color = nomalForeColor;
        apBgSprite.color = nomalBgColor;
        apSlider.sliderValue = 1;
        apChangeslabel.text = string.Empty;

        critRateSlider.foreground.gameObject.GetComponent<UISprite>().color = nomalForeColor;
        critRateBgSprite.color = nomalBgColor;
        critRateSlider.sliderValue = 1;
        critRateChangeslabel.text = string.Empty;

        critFactorSlider.foreground.gameObject.GetComponent<UISprite>().color = nomalForeColor;
        critFactorBgSprite.color = nomalBgColor;
        critFactorSlider.sliderValue = 1;
        critFactorChangeslabel.text = string.Empty;

        critFactorLabel.text = selectedStat.GetCriticalFactor().ToString();
    }

    private void Update()
    {
    }

    public void SetDeck(int deckCount, DeckType type)
    {
        currentDeckType = type;
        okButton.isEnabled = false;
        // Entries beyond deckCount are hidden. Entry i shows the inventory deck for type i + 1,
        // mapped through GetDeckTypeFromInt.
        for (int i = 0; i < deckList.Count; i++)
        {
            if (i < deckCount)
            {
                deckList[i].SetDeck(gameManager.ingamePanel.SceneManager.Inventory.GetDeck(GetDeckTypeFromInt(i + 1)), GetDeckTypeFromInt(i + 1));
            }
            else
            {
                deckList[i].gameObject.SetActive(false);
            }
        }

        // Only visible decks are searched for the current type. When its Selected call goes
        // through, it runs Select, which leaves OK disabled because the types match.
        for (int i = 0; i < deckCount; i++)
        {
            if (type == deckList[i].deckType)
            {
                deckList[i].Selected();
                break;
            }
        }
        // Compares again so the bars reflect selectDeckType even when Selected returned early.
        CompareBeforeDeck();
    }

    public void Select(DeckType deckType)
    {
        selectDeckType = deckType;
        // Choosing the deck already in use disables OK; any other deck enables it.
        if (currentDeckType == selectDeckType)
        {
            okButton.isEnabled = false;
        }
        else
        {
            okButton.isEnabled = true;
        }

        CompareBeforeDeck();

        // Every other deck is unselected, so only one deck shows the selected look.
        foreach (Ingame_Deck d in deckList)
        {
            if (d.deckType != deckType)
            {
                d.UnSelected();
            }
        }
    }

    public void ChangeDeckOk()
    {
        // The manager's deck type is written before ChangeDeck runs. The select button is reset,
        // which disables it and, in the essence dungeon, clears its charge.
        gameManager.currentDeckType = selectDeckType;
        gameManager.deckSelectButton.Reset();
        gameManager.fadePanel.SetActive(false);
        gameManager.changeDeckPanel.SetActive(false);
        gameManager.ChangeDeck(selectDeckType);
    }

    public void ChangeDeckCancel()
    {
        // Cancel closes the same two panels but resumes play instead of changing the deck.
        gameManager.fadePanel.SetActive(false);
        gameManager.changeDeckPanel.SetActive(false);
        gameManager.Resume();
    }

    /// <summary>
    /// 덱변경 패널을 끈 다음 바꿈, 이러니 실시간 바뀌는걸 표시해줄 필요가 없음
    /// </summary>
    private void CompareBeforeDeck()
    {
        // Both stats use the same integrity and player, so the differences below come only from
        // the two decks.
        selectedStat = new PlayerCombatStat(gameManager.integrity, gameManager.ingamePanel.SceneManager.Inventory.GetDeck(selectDeckType), SessionUtil.FindPlayer());
        currentStat = new PlayerCombatStat(gameManager.integrity, gameManager.ingamePanel.SceneManager.Inventory.GetDeck(currentDeckType), SessionUtil.FindPlayer());

        // Each difference is selected minus current, so a positive value means the selected deck
        // is higher.
        int hpVal = selectedStat.GetMaxHp() - currentStat.GetMaxHp();
        int aPowerVal = selectedStat.GetAttackPower() - currentStat.GetAttackPower();
        float cRateVal = selectedStat.GetCriticalRate() - currentStat.GetCriticalRate();
        float cFactorVal = selectedStat.GetCriticalFactor() - currentStat.GetCriticalFactor();
        
        //hp
        if (hpVal > 0)  //선택한 덱이 더 좋을 경우
        {
            hpSlider.foreground.gameObject.GetComponent<UISprite>().color = plusForeColor;
            hpBgSprite.color = plusBgColor;
            // The bar shows the smaller value as a share of the larger. Current 1000 and selected
            // 1200 give 1000/1200 ≈ 0.83, a change label of +200 and an HP label of 1200.
            hpSlider.sliderValue = (float)currentStat.GetMaxHp() / (float)selectedStat.GetMaxHp();
            hpChangeslabel.text = "+" + hpVal.ToString();
            hpChangeslabel.color = plusLabelColor;
        }
        else if (hpVal == 0)    //덱이 차이가 없을 경우
        {
            hpSlider.foreground.gameObject.GetComponent<UISprite>().color = nomalForeColor;
            hpBgSprite.color = nomalBgColor;
            hpSlider.sliderValue = 1f;
            hpChangeslabel.text = string.Empty;
        }
        else                    //선택덱이 더 나쁠경우
        {
            hpSlider.foreground.gameObject.GetComponent<UISprite>().color = minusForeColor;
            hpBgSprite.color = nomalBgColor;
            // Here the selected deck is lower, so the ratio is selected over current: 900 against
            // 1000 gives 0.9. ToString of -100 already carries the minus sign, so no prefix is
            // added.
            hpSlider.sliderValue = (float)selectedStat.GetMaxHp() / (float)currentStat.GetMaxHp();
            hpChangeslabel.text = hpVal.ToString();
            hpChangeslabel.color = minusLabelColor;
        }
        hpLabel.text = selectedStat.GetMaxHp().ToString();

        //attack power
        if (aPowerVal > 0)
        {
            apSlider.foreground.gameObject.GetComponent<UISprite>().color = plusForeColor;
            apBgSprite.color = plusBgColor;
            // Attack power follows the same three cases and the same ratio rule as HP.
            apSlider.sliderValue = (float)currentStat.GetAttackPower() / (float)selectedStat.GetAttackPower();
            apChangeslabel.text = "+" + aPowerVal.ToString();
            apChangeslabel.color = plusLabelColor;
        }
        else if (aPowerVal == 0)
        {
            apSlider.foreground.gameObject.GetComponent<UISprite>().color = nomalForeColor;
            apBgSprite.color = nomalBgColor;
            apSlider.sliderValue = 1f;
            apChangeslabel.text = string.Empty;
        }
        else
        {
            apSlider.foreground.gameObject.GetComponent<UISprite>().color = minusForeColor;
            apBgSprite.color = nomalBgColor;
            apSlider.sliderValue = (float)selectedStat.GetAttackPower() / (float)currentStat.GetAttackPower();
            apChangeslabel.text = aPowerVal.ToString();
            apChangeslabel.color = minusLabelColor;
        }
        apLabel.text = selectedStat.GetAttackPower().ToString();

        //crit Rate
        if (cRateVal > 0.0f)
        {
            critRateSlider.foreground.gameObject.GetComponent<UISprite>().color = plusForeColor;
            critRateBgSprite.color = plusBgColor;
            // Critical values are floats shown with the N2 format, two decimals, so a rate of 1.5
            // reads 1.50. The zero case is taken only when both rates are exactly equal.
            critRateSlider.sliderValue = (float)currentStat.GetCriticalRate() / (float)selectedStat.GetCriticalRate();
            critRateChangeslabel.text = "+" + cRateVal.ToString("N2");
            critRateChangeslabel.color = plusLabelColor;
        }
        else if (cRateVal == 0.0f)
        {
            critRateSlider.foreground.gameObject.GetComponent<UISprite>().color = nomalForeColor;
            critRateBgSprite.color = nomalBgColor;
            critRateSlider.sliderValue = 1f;
            critRateChangeslabel.text = string.Empty;
        }
        else
        {
            critRateSlider.foreground.gameObject.GetComponent<UISprite>().color = minusForeColor;
            critRateBgSprite.color = nomalBgColor;
            critRateSlider.sliderValue = (float)selectedStat.GetCriticalRate() / (float)currentStat.GetCriticalRate();
            critRateChangeslabel.text = cRateVal.ToString("N2");
            critRateChangeslabel.color = minusLabelColor;
        }
        critRateLabel.text = selectedStat.GetCriticalRate().ToString("N2");

        //critFactorVal
        if (cFactorVal > 0.0f)
        {
            critFactorSlider.foreground.gameObject.GetComponent<UISprite>().color = plusForeColor;
            critFactorBgSprite.color = plusBgColor;
            critFactorSlider.sliderValue = (float)currentStat.GetCriticalFactor() / (float)selectedStat.GetCriticalFactor();
            critFactorChangeslabel.text = "+" + cFactorVal.ToString("N2");
            critFactorChangeslabel.color = plusLabelColor;
        }
        else if (cFactorVal == 0.0f)
        {
            critFactorSlider.foreground.gameObject.GetComponent<UISprite>().color = nomalForeColor;
            critFactorBgSprite.color = nomalBgColor;
            critFactorSlider.sliderValue = 1f;
            critFactorChangeslabel.text = string.Empty;
        }
        else
        {
            critFactorSlider.foreground.gameObject.GetComponent<UISprite>().color = minusForeColor;
            critFactorBgSprite.color = nomalBgColor;
            critFactorSlider.sliderValue = (float)selectedStat.GetCriticalFactor() / (float)currentStat.GetCriticalFactor();
            critFactorChangeslabel.text = cFactorVal.ToString("N2");
            critFactorChangeslabel.color = minusLabelColor;
        }
        // The plain value label always shows the selected deck's figure, whichever case was taken.
        critFactorLabel.text = selectedStat.GetCriticalFactor().ToString("N2");
    }

    /// <summary>
    /// Maps 1–5 to COMBAT1–COMBAT5; any other value falls back to COMBAT1.
    /// </summary>
    public DeckType GetDeckTypeFromInt(int val)
    {
        switch (val)
        {
            case 1:
                return DeckType.COMBAT1;
            case 2:
                return DeckType.COMBAT2;
            case 3:
                return DeckType.COMBAT3;
            case 4:
                return DeckType.COMBAT4;
            case 5:
                return DeckType.COMBAT5;
            default:
                return DeckType.COMBAT1;
        }
    }
}
