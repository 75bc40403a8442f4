/*
 * Shows one combat deck's three monster slots in the deck-change panel and drives that panel when
 * tapped. SetDeck fills the slots. Selected tells Ingame_DeckChangePanel which deck is chosen and
 * fills its skill info rows. The panel calls UnSelected on the other decks to restore their normal
 * look.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class Ingame_Deck : MonoBehaviour
{
    public Ingame_DeckChangePanel deckChangePanel;
    public List<MonsterCard> cards;
    public UISprite backgroundSprite;
    public UISprite swordSprite;
    public UILabel deckNumLabel;
    public GameObject selectLabel;

    public DeckType deckType;
    /// <summary>
    /// Stops Selected from running twice; only UnSelected clears it.
    /// </summary>
    private bool selected = false;

    public void SetDeck(List<Monster> monsters, DeckType type)
    {
        deckType = type;
        deckNumLabel.text = ((int)type).ToString();
        for (int i = 0; i < 3; i++)
        {
            // Slot i holds the first monster whose slot number in this deck is i + 1. An empty
            // slot is dimmed by NonOrganize.
            var currentMonster = monsters.Find(m => m.GetSlotNumber(deckType) == i + 1);
            if (currentMonster != null)
            {
                cards[i].Monster = currentMonster;
                cards[i].StatLabel.text = currentMonster.monsterName;
                cards[i].StatLabel.enabled = true;
            }
            else
            {
                NonOrganize(cards[i]);
            }
        }
    }

    public void Selected()
    {
        // Also returns when the panel already has this deck type selected, so tapping the same
        // deck again does nothing.
        if (selected || deckChangePanel.selectDeckType == deckType)
        {
            return;
        }
        deckChangePanel.selectDeckType = deckType;

        backgroundSprite.spriteName = "button_common_blue0";
        swordSprite.alpha = 0.5f;
        deckNumLabel.gameObject.SetActive(false);
        selectLabel.SetActive(true);

        // The panel's Select recomputes the stat comparison and unselects every other deck before
        // the skill rows are filled.
        deckChangePanel.Select(deckType);
        for (int i = 0; i < 3; i++)
        {
            // Skill row i mirrors card i. A card with no monster or no combat skill shows the
            // empty row.
            if (cards[i].Monster != null && cards[i].Monster.combatSkill != null)
            {
                deckChangePanel.skillInfoList[i].SetSkill(cards[i].Monster.combatSkill);
            }
            else
            {
                deckChangePanel.skillInfoList[i].NoneSkill();
            }
        }
        selected = true;
    }

    public void UnSelected()
    {
        if (selected)
        {
            backgroundSprite.spriteName = "button_common_gray0";
            swordSprite.alpha = 1;
            deckNumLabel.gameObject.SetActive(true);
            selectLabel.SetActive(false);
            selected = false;
        }
    }

    private void NonOrganize(MonsterCard card)
    {
        card.CenterText = Localization.Localize("DECK_NO_MONSTER");
        card.Dimmed = true;
        card.StatLabel.enabled = false;
    }
}
