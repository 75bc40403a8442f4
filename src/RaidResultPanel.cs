/*
 * Shows a damage figure one digit per label, ones digit first, hides the labels it does not need,
 * and shows the running total (total plus cur) below.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidResultPanel : MonoBehaviour
{
    public UIGrid grid;
	public List<UILabel> totalDamageLabel;
    public UILabel totalSavedDamagelabel;

	public void SetDamage(long cur, long total)
	{
		long tempDamage = cur;
        
        // cur 305 sets labels 0, 1 and 2 to "5", "0" and "3", hides the rest and shifts the grid
        // 90 units. Digits beyond the label count are dropped.
        for (int i = 0; i < totalDamageLabel.Count; i++)
		{
			if (tempDamage > 0)
			{
				totalDamageLabel[i].text = (tempDamage % 10).ToString();
                grid.transform.localPosition = new Vector3(grid.transform.localPosition.x + 30f, grid.transform.localPosition.y, grid.transform.localPosition.z);
				tempDamage /= 10;
			}
			else
			{
				totalDamageLabel[i].gameObject.SetActive(false);
			}
		}

		// Zero or negative damage shows a single "0" label instead.
		if (cur <= 0)
		{
			totalDamageLabel[0].text = "0";
			grid.transform.localPosition = new Vector3(grid.transform.localPosition.x + 30f, grid.transform.localPosition.y, grid.transform.localPosition.z);
            totalDamageLabel[0].gameObject.SetActive(true);
        }

        totalSavedDamagelabel.text = (total + cur).ToString();

		gameObject.SetActive(true);
    }
}
