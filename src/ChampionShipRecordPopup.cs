/*
 * Formats counts into labels with the localized ACHIEVEMENT_DETAIL_COUNT template, then activates
 * the popup; Hide deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChampionShipRecordPopup : MonoBehaviour
{
    public List<UILabel> rankCounts;
    public UILabel joinCountLabel;
    public UILabel achieveCountLabel;

    public void Show()
    {
        for (int i = 0; i < rankCounts.Count; i++)
        {
            // Each rank label shows its own index, so the first reads 0.
            rankCounts[i].text = string.Format(Localization.instance.Get("ACHIEVEMENT_DETAIL_COUNT"), i.ToString());
        }

        // Int Random.Range excludes 100, so each Show draws 0 to 99.
        joinCountLabel.text = string.Format(Localization.instance.Get("ACHIEVEMENT_DETAIL_COUNT"), UnityEngine.Random.Range(0, 100).ToString());
        achieveCountLabel.text = string.Format(Localization.instance.Get("ACHIEVEMENT_DETAIL_COUNT"), UnityEngine.Random.Range(0, 100).ToString());

        gameObject.SetActive(true);
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }
}
