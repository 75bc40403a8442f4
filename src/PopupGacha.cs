/*
 * Presents gacha results as capsules. Show stores the OK and cancel callbacks and starts
 * AnimateEgg. That coroutine clears old capsules, disables dragging, adds and pops capsules one by
 * one, then centers and unpacks each in order, flashing the FeelGood popup for R4 or R5 monsters.
 * It then enables dragging and CenterZoom on each capsule, whose onCenter calls ShowPanel to show
 * bait or monster details and a position label for the centered capsule. Closing hides the popup
 * and runs okAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class PopupGacha : CommonPopup
{
	public GameObject capsulePrefab;
	public GameObject capsuleGrid;
	public GameObject capsuleCounterLayer;
	public UILabel capsuleCounterLabel;
	public UIImageButton okButton;
	public BottomBaitInfoPanel baitInfoPanel;
	public BottomMonsterInfoPanel monsterInfoPanel;

	bool panelEnabled = false;

	public void Show(List<GatcharResult> gachaResultList, System.Action okAction = null, System.Action cancelAction = null)
	{
		this.okAction = okAction;
		this.cancelAction = cancelAction;
		gameObject.SetActive(true);
		StartCoroutine(AnimateEgg(gachaResultList));
	}

	public IEnumerator AnimateEgg(List<GatcharResult> gachaResultList)
	{
		// OK stays hidden until the whole sequence ends, so this button cannot close the popup
		// mid-animation.
		okButton.gameObject.SetActive(false);
		// clean up
		for (int i = capsuleGrid.transform.childCount - 1; i >= 0; i--)
		{
			NGUITools.Destroy(capsuleGrid.transform.GetChild(i).gameObject);
		}

		if (capsulePrefab == null || capsuleGrid == null)
		{
			yield break;
		}

		// disable drag
		transform.FindChild("DragArea").GetComponent<BoxCollider>().enabled = false;

		UIGrid grid = capsuleGrid.GetComponent<UIGrid>();
		List<GachaCapsule> capsules = new List<GachaCapsule>();
		int count = 0;
		// left way
		foreach (GatcharResult result in gachaResultList)
		{
			GameObject co = NGUITools.AddChild(capsuleGrid, capsulePrefab);
			GachaCapsule capsule = co.GetComponent<GachaCapsule>();
			capsule.GatcharResult = result;
			// CapsuleNo is 1-based, so three results give counter labels 1/3, 2/3 and 3/3.
			capsule.CapsuleCount = gachaResultList.Count;
			capsule.CapsuleNo = ++count;
			capsules.Add(capsule);
			grid.Reposition();
			capsule.Center();
			// Waiting on each Pop makes the capsules appear one after another.
			yield return StartCoroutine(capsule.Pop(true));
		}

		// Expects at least one result, since capsules[0] is read here.
		capsules[0].Center();
		yield return new WaitForSeconds(1.0f);



		LeftPopup popup = transform.FindChild("LeftPopup").GetComponent<LeftPopup>();
		foreach (GachaCapsule capsule in capsules)
		{
			if ((capsule.GatcharResult.IsMonster && (capsule.GatcharResult.resultMonster.rarity == MonsterRarity.R4 || capsule.GatcharResult.resultMonster.rarity == MonsterRarity.R5)))
			{
				popup.Pop("FeelGood");
			}

			// right way!
			capsule.Center();
			yield return new WaitForSeconds(0.3f);
			yield return StartCoroutine(capsule.Unpack(true));

			// Hidden after every capsule, whether or not it was shown for that capsule.
			popup.Hide("FeelGood");
		}

		capsules[0].Center();
		// The wait scales with the result count, so 10 capsules wait 1 second.
		yield return new WaitForSeconds(capsules.Count * 0.1f);

		// enable drag
		foreach (GachaCapsule capsule in capsules)
		{
			capsule.Enable();
			capsule.GetComponent<CenterZoom>().enabled = true;
			capsule.GetComponent<CenterZoom>().onCenter = ShowPanel;
		}

		NGUITools.SetActive(capsuleCounterLayer, true);
		transform.FindChild("DragArea").GetComponent<BoxCollider>().enabled = true;

		// ShowPanel ignores calls until this flag is set, so centering during the animation shows
		// no details.
		panelEnabled = true;
		ShowPanel(capsules[0].gameObject);

		okButton.gameObject.SetActive(true);
	}

	public void ShowPanel(GameObject obj)
	{
		if (obj != null && panelEnabled)
		{
			GachaCapsule capsule = obj.GetComponent<GachaCapsule>();
			GatcharResult result = capsule.GatcharResult;
			if (result.IsBait)
			{
				baitInfoPanel.Show(result.resultBait);
				monsterInfoPanel.Hide();
			}
			else if (result.IsMonster)
			{
				monsterInfoPanel.Show(result.resultMonster);
				baitInfoPanel.Hide();
			}
			else
			{
				// A result that is neither bait nor monster hides both panels but still updates
				// the counter.
				HidePanel();
			}
			capsuleCounterLabel.text = string.Format("{0}/{1}", capsule.CapsuleNo, capsule.CapsuleCount);
		}
	}

	public void HidePanel()
	{
		baitInfoPanel.Hide();
		monsterInfoPanel.Hide();
	}

	void OnClickCloseButton()
	{
		ForceHide();
		if (okAction != null)
		{
			okAction();
		}
	}
}
