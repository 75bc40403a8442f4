/*
 * Show has every reward tab set its reward before activating the popup, so tabs are filled before
 * appearing; Hide deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChampionShipRewardPopup : MonoBehaviour
{
    public List<ChampionShipRewardTab> rewardTabs;

    public void Show()
    {
        for (int i = 0; i < rewardTabs.Count; i++)
        {
            rewardTabs[i].SetReward();
        }

        gameObject.SetActive(true);
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }
}
