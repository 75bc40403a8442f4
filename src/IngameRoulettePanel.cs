/*
 * Runs a three-slot reveal of enemies. InitAndShow hides the slots, fills them from the first
 * three enemies and starts RoulettePlay. RoulettePlay reveals slots 0, 1 and 2 in turn through
 * rouletteSetting, playing sound when the manager's SFX setting is on. It then hides the panel and
 * sets the manager's rouletteShowEnd flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class IngameRoulettePanel : MonoBehaviour
{
    public IngameManager ingameManager;
    public tk2dSpriteAnimator rouletteAnimator;
    public MonsterCard selectedMonster;
    public UILabel rouletteCenterLabel;

    public List<MonsterCard> cards;
    public List<GameObject> newLabels;
    public List<UILabel> names;
    public List<GameObject> highlihgts;

    public AudioSource rouletteSound;

    public void InitAndShow(List<Enemy> enemies)
    {
        // Exactly three slots are used, so enemies and every slot list must hold at least three
        // entries.
        for (int i = 0; i < 3; i++)
        {
            cards[i].transform.parent.gameObject.SetActive(false);
            cards[i].ShowDefaultFrame(enemies[i]);
            names[i].text = enemies[i].monsterName;
            newLabels[i].SetActive(false);
            names[i].gameObject.SetActive(false);
            highlihgts[i].SetActive(false);
        }

        rouletteCenterLabel.text = Localization.Localize("TOWER_SEARCH");

        selectedMonster.gameObject.SetActive(false);
        rouletteAnimator.Play();

        // Activated before the coroutine starts, since Unity will not start a coroutine on an
        // inactive object. The coroutine is started by name, so RoulettePlay must keep that name.
        gameObject.SetActive(true);

        StartCoroutine("RoulettePlay");
    }

    private IEnumerator RoulettePlay()
    {
        if (ingameManager.configSFX)
        {
            rouletteSound.Play();
        }

        // The full sequence takes 1 + 1 + 0.8 + 1 + 0.8 + 3 = 7.6 seconds before the panel hides.
        yield return new WaitForSeconds(1);

        rouletteSetting(0);

        yield return new WaitForSeconds(1);

        selectedMonster.gameObject.SetActive(false);
        if (ingameManager.configSFX)
        {
            rouletteSound.Play();
        }
        yield return new WaitForSeconds(0.8f);

        rouletteSetting(1);

        yield return new WaitForSeconds(1);

        selectedMonster.gameObject.SetActive(false);
        if (ingameManager.configSFX)
        {
            rouletteSound.Play();
        }
        yield return new WaitForSeconds(0.8f);

        rouletteSetting(2);

        rouletteCenterLabel.text = Localization.Localize("TOWER_SEARCH_END");

        yield return new WaitForSeconds(3f);

        gameObject.SetActive(false);
        // Set only at the very end, after the panel is hidden, so the manager sees the roulette as
        // finished about 7.6 seconds after InitAndShow.
        ingameManager.rouletteShowEnd = true;
    }

    /// <summary>
    /// Reveals one slot. The large display shows that slot's enemy without a frame, and the name
    /// and slot container appear. LEGEND rarity or higher adds a highlight and, with SFX on, plays
    /// the second largeCardPop clip. A new label appears when the manager reports the slot index as
    /// new.
    /// </summary>
    private void rouletteSetting(int index)
    {
        selectedMonster.Enemy = cards[index].Enemy;
        selectedMonster.FrameVisible = false;
        selectedMonster.gameObject.SetActive(true);
        names[index].text = cards[index].Enemy.monsterName;
        names[index].gameObject.SetActive(true);
        cards[index].transform.parent.gameObject.SetActive(true);
        if (cards[index].Enemy.monsterRarity >= MonsterRarity.LEGEND)
        {
            highlihgts[index].SetActive(true);
            if (ingameManager.configSFX)
            {
                AudioSource.PlayClipAtPoint(ingameManager.largeCardPop[1], this.gameObject.transform.position);
            }
        }
        if (ingameManager.IsNewCard(index))
        {
            newLabels[index].SetActive(true);
        }
    }
}
