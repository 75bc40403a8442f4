/*
 * Shows the outcome of a raid for one player: the monster's remaining HP, the player's rank and a
 * grid of rewards with rows for rank tiers and four columns for remaining-HP bands. Show takes a
 * RaidInfo from its first parameter and sets the HP bar. InitHighLight then reads that bar to
 * choose the column (verticalHighLightIndex) and reads the rank to choose the row (rankIndex).
 * Show, GetRewardNep, the reward request callback and FocusHighlightOn all read the reward from
 * comTable[column].rewardNepList[row]. The reward button starts GetRewardButtonClick, which sends
 * the claim request, and errorHandler turns raid error codes into popups that leave the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Support;
using Zenrilin.Model;

public class RaidRewardPanel : PanelBase
{
	/// <summary>
	/// Set by Show or GetRewardNep, and read by every later method, including the request callback
	/// and the delayed highlight.
	/// </summary>
	private RaidInfo raidInfo;
	
	//rank label
	public UILabel myRankLabel;
	public UILabel myRewardNepLabel;
	
	//hp label
	public UISlider hpBar;
	public UILabel hpLabel;
	public UILabel hpRateLabel;
	
	public UIDraggablePanel rewardLineDragPanel;
	public List<RaidRewardLine> rewardLineList;
	public List<GameObject> verticalHighLight;
	public List<UILabel> categoryHighlightlabels;
	/// <summary>
	/// Column of the reward grid, 0 to 3, chosen by InitHighLight from the remaining-HP fraction.
	/// It keeps its previous value if no band matches.
	/// </summary>
	public int verticalHighLightIndex = 0;
	
	//Bottom Table	
	public UILabel damageSumLabel;
	public UILabel minDamageLabel;

	public UIImageButton getRewardButton;
	public UILabel rewardButtonLabel;
	
#region Highlighting Values
	private Color rankOriginColor;		
	private Color rankHighlightColor;
	private Color rankOutLineColor;

	private Color rewardOriginColor;
	private Color rewardHighLightColor;

	private Color categoryColor;
	private Color categoryHighlightColor;
	private Color categoryOutlineColor;
	
	/// <summary>
	/// Row of the reward grid chosen by InitHighLight. It is assigned only when the rank is
	/// positive, so for an unranked player it keeps whatever value it held before.
	/// </summary>
	private int rankIndex = 0;
#endregion

	public GameObject NoRewardTitle;
	/// <summary>
	/// Starts true. Show clears it when the player gets no reward, and a successful claim also
	/// clears it. Show enables the claim button only while it is true.
	/// </summary>
	private bool rewardPossible = true;
	
	public override void Show ( params object[] param )
	{
		// Each channel is a 0–255 value divided by 255 to give Unity's 0–1 range. These colors are
		// assigned on every Show before InitHighLight reads rewardOriginColor.
		rankOriginColor = new Color(254f/255f, 223f/255f, 125f/255f, 255f/255f);
		rankHighlightColor = new Color(210f/255f, 24f/255f, 24f/255f, 255f/255f);
		rankOutLineColor = new Color(253f/255f, 241f/255f, 195f/255f, 255f/255f);
	
		rewardOriginColor = new Color(197f/255f, 197f/255f, 197f/255f, 255f/255f);
		rewardHighLightColor = new Color(170f/255f, 253f/255f, 60f/255f, 255f/255f);
		
		categoryColor = new Color(45f/255f, 45f/255f, 45f/255f, 255f/255f);
		categoryHighlightColor = new Color(212f/255f, 25f/255f, 25f/255f, 255f/255f);
		categoryOutlineColor = new Color(1f, 244f/255f, 199f/255f, 255f/255f);
		
		// With no parameter raidInfo becomes null, and the lines below dereference it, so the
		// caller must pass a RaidInfo.
		raidInfo = param.Length == 0 ? null : param[0] as RaidInfo;
		
		// Remaining HP is monsterHp − damage + healHp, divided by monsterHp. The float casts avoid
		// integer division. For example, 1000 HP, 750 damage and 50 healed gives 300 / 1000 = 0.3.
		hpBar.sliderValue = (float)(raidInfo.raidRunningStatus.monsterHp - raidInfo.raidRunningStatus.damage + raidInfo.raidRunningStatus.healHp) / (float)raidInfo.raidRunningStatus.monsterHp;
		// The remaining HP shown is clamped at 0 when damage exceeds HP plus heals. The [cccccc]
		// tag colors the " / max" part of the text.
		hpLabel.text = ((raidInfo.raidRunningStatus.monsterHp - raidInfo.raidRunningStatus.damage + raidInfo.raidRunningStatus.healHp) < 0 ? 0 : raidInfo.raidRunningStatus.monsterHp - raidInfo.raidRunningStatus.damage + raidInfo.raidRunningStatus.healHp).ToString("N0")
							+ "[cccccc] / " + raidInfo.raidRunningStatus.monsterHp.ToString("N0");
		// The int cast truncates the percentage: 0.3 gives "30%" and 0.2995 gives "29%". The value
		// is not clamped here.
		hpRateLabel.text = ((int)((float)( raidInfo.raidRunningStatus.monsterHp - raidInfo.raidRunningStatus.damage + raidInfo.raidRunningStatus.healHp) / raidInfo.raidRunningStatus.monsterHp * 100)).ToString() + "%";
		
		// This call must come after the slider is set, because the column choice reads
		// hpBar.sliderValue.
		InitHighLight();
		
		foreach(RaidRewardLine rewardLine in rewardLineList)
		{
			rewardLine.Init( raidInfo );
		}	
		
		// Each row shows the damage threshold at the same index in cutLineDamages. Rows past the
		// end of that list, or every row when the list is null, show "0".
		if(raidInfo.raidRank.cutLineDamages != null)
		{
			for(int i = 0 ; i < rewardLineList.Count ; i++)
			{
				if(i < raidInfo.raidRank.cutLineDamages.Count)
				{
					rewardLineList[i].rewardCutLineLabel.text = raidInfo.raidRank.cutLineDamages[i].ToString("N0");
				}
				else
				{
					rewardLineList[i].rewardCutLineLabel.text = "0";
				}
			}
		}
		else
		{
			for(int i = 0 ; i < rewardLineList.Count ; i++)
			{
				rewardLineList[i].rewardCutLineLabel.text = "0";
			}	
		}
		
		
		// Without a player history the damage sum label keeps its previous text.
		if(raidInfo.playerRaidHistory != null)
			damageSumLabel.text = raidInfo.playerRaidHistory.raidDamage.ToString("N0");
		minDamageLabel.text = "Min " + raidInfo.raidMonster.minDamage.ToString("N0"); 
		
		NoRewardTitle.SetActive(false);
		
		// Past rank 50 the label shows the percentile. The "##.#" format drops a leading zero, so
		// 12.34 shows as "12.3%" and 0.5 shows as ".5%".
		if(raidInfo.raidRank.rank > 50)
		{
			myRankLabel.text = raidInfo.raidRank.persent.ToString("##.#") + "%";
		}
		else
		{
			myRankLabel.text = raidInfo.raidRank.rank.ToString() + Localization.Localize("RANK");
		}
		
		// A positive rank means the player is ranked. The selected cell's reward is shown and
		// tinted. Damage at or below the monster's minimum still marks the raid as having no
		// reward.
		if(raidInfo.raidRank.rank > 0)
		{
			myRewardNepLabel.text = raidInfo.comTable[verticalHighLightIndex].rewardNepList[rankIndex].ToString();
			rewardLineList[rankIndex].rewardByRateLabel[verticalHighLightIndex].color = rewardHighLightColor;
			if(raidInfo.playerRaidHistory.raidDamage <= raidInfo.raidMonster.minDamage)
			{
				NoRewardTitle.SetActive(true);
				rewardPossible = false;
			}
		}
		else
		{
			myRewardNepLabel.text = "0";
			NoRewardTitle.SetActive(true);
			rewardPossible = false;
		}
		
		// Only the header of the selected HP column gets the red text with an outline. Every other
		// header is reset to plain, so earlier styling does not carry over.
		for(int i = 0 ; i < categoryHighlightlabels.Count ; i++)
		{
			if(i == verticalHighLightIndex)
			{
				categoryHighlightlabels[i].color = categoryHighlightColor;
				categoryHighlightlabels[i].effectStyle = UILabel.Effect.Outline;
				categoryHighlightlabels[i].effectColor = categoryOutlineColor;
				categoryHighlightlabels[i].effectDistance = new Vector2(2, 2);
			}
			else
			{
				categoryHighlightlabels[i].color = categoryColor;
				categoryHighlightlabels[i].effectStyle = UILabel.Effect.None;
			}
		}
		
		// The rank label of the selected row is emphasized only for a ranked player. Otherwise
		// every row is reset to the plain style.
		for(int i = 0 ; i < rewardLineList.Count ; i++)
		{
			if(raidInfo.raidRank.rank > 0)
			{
				if(i == rankIndex)
				{
					rewardLineList[i].rankLabel.color = rankHighlightColor;
					rewardLineList[i].rankLabel.effectStyle = UILabel.Effect.Outline;
					rewardLineList[i].rankLabel.effectColor = rankOutLineColor;
					rewardLineList[i].rankLabel.effectDistance = new Vector2(2, 2);
				}
				else
				{
					rewardLineList[i].rankLabel.color = rankOriginColor;
					rewardLineList[i].rankLabel.effectStyle = UILabel.Effect.None;
				}
			}
			else
			{
				rewardLineList[i].rankLabel.color = rankOriginColor;
				rewardLineList[i].rankLabel.effectStyle = UILabel.Effect.None;
			}
		}
		
		// Fills all four columns for every row. comTable needs at least four entries, and each
		// rewardNepList needs at least as many entries as rewardLineList has rows.
		for(int i = 0 ; i < 4 ; i++)
		{
			for(int j = 0 ; j < rewardLineList.Count ; j++)
			{
				rewardLineList[j].rewardByRateLabel[i].text = "[nep:]" + raidInfo.comTable[i].rewardNepList[j].ToString();
			}
		}
		
		// The claim button is enabled only when the raid has ended, compCount is 0 and a reward is
		// possible. In the else branch the label changes to the finished text only when compCount
		// is nonzero. Otherwise it keeps its current text.
		if(raidInfo.raidRunningStatus.raidStatus == RaidStatus.END && raidInfo.compCount == 0 && rewardPossible == true)
		{
			getRewardButton.isEnabled = true;
			rewardButtonLabel.text = Localization.Localize("RAID_REWARD_POSSIBLE");
		}
		else
		{
			getRewardButton.isEnabled = false;
			if(raidInfo.compCount != 0)
				rewardButtonLabel.text = Localization.Localize("RAID_REWARD_END");
		}
		
		// base.Show runs before the drag panel is reset, so the reset applies to the panel as it
		// is shown.
		base.Show ();
		
		// Rows after index 7 are near the bottom of the list, so the view resets to the bottom (y
		// = 1) instead of the top. For example, a percentile between 20 and 30 gives row 8 and
		// scrolls down.
		if(rankIndex > 7)
		{
			rewardLineDragPanel.relativePositionOnReset = new Vector2(0f, 1f);	
		}
		else
		{
			rewardLineDragPanel.relativePositionOnReset = new Vector2(0f, 0f);	
		}
		rewardLineDragPanel.ResetPosition();		
	}

	/// <summary>
	/// Works out the reward for info without filling the labels. It still replaces raidInfo, moves
	/// the HP bar and resets the highlights as side effects. It returns 0 for an unranked player.
	/// </summary>
	public int GetRewardNep(RaidInfo info)
	{
		raidInfo = info;

		hpBar.sliderValue = ((float)(info.raidRunningStatus.monsterHp - info.raidRunningStatus.damage + info.raidRunningStatus.healHp) / (float)info.raidRunningStatus.monsterHp);

		InitHighLight();

		if(raidInfo.raidRank.rank > 0)
		{
			return raidInfo.comTable[verticalHighLightIndex].rewardNepList[rankIndex];
		}

		return 0;
	}
	
	/// <summary>
	/// Turns off every highlight and resets reward colors, then selects one column and one row. The
	/// HP bands have inclusive upper bounds: 0.10 or less gives column 0, up to 0.30 gives 1, up to
	/// 0.50 gives 2, and above that gives 3, so exactly 0.30 gives column 1. This needs four
	/// verticalHighLight entries and sixteen reward rows.
	/// </summary>
	void InitHighLight()
	{
		foreach(GameObject highLight in verticalHighLight)
		{
			highLight.SetActive(false);
		}
		
		foreach(RaidRewardLine rewardLine in rewardLineList)
		{
			foreach(UILabel rewardByRateLabel in rewardLine.rewardByRateLabel)
			{
				rewardByRateLabel.color = rewardOriginColor;
			}
			
			for(int i = 0 ; i < rewardLine.focusHighLight.Count ; i++)
			{
				rewardLine.focusHighLight[i].gameObject.SetActive(false);
			}
			rewardLine.highlightHorizon.SetActive(false);
		}
		
		if(0f <= hpBar.sliderValue && hpBar.sliderValue <= 0.10f)
		{
			verticalHighLight[0].SetActive(true);
			verticalHighLightIndex = 0;
		}
		else if(0.10f < hpBar.sliderValue && hpBar.sliderValue <= 0.30f)
		{
			verticalHighLight[1].SetActive(true);
			verticalHighLightIndex = 1;
		}
		else if(0.30f < hpBar.sliderValue && hpBar.sliderValue <= 0.50f)
		{
			verticalHighLight[2].SetActive(true);
			verticalHighLightIndex = 2;
		}
		else if(0.50f < hpBar.sliderValue)
		{
			verticalHighLight[3].SetActive(true);
			verticalHighLightIndex = 3;
		}
		
		// Ranks 1, 2–10 and 11–50 map to rows 0–2. Beyond rank 50 the row comes from the
		// percentile in bands with inclusive upper bounds. For example, rank 120 at 7.5% falls in
		// the (5, 8] band and gives row 5. A percentile above 100 selects no row and leaves
		// rankIndex unchanged.
		if(raidInfo.raidRank.rank > 0)
		{
			if(raidInfo.raidRank.rank == 1)
			{
				rewardLineList[0].highlightHorizon.SetActive(true);
				rankIndex = 0;
			}
			else if(2 <= raidInfo.raidRank.rank && raidInfo.raidRank.rank <= 10)
			{
				rewardLineList[1].highlightHorizon.SetActive(true);
				rankIndex = 1;
			}
			else if(11 <= raidInfo.raidRank.rank && raidInfo.raidRank.rank <= 50)
			{
				rewardLineList[2].highlightHorizon.SetActive(true);
				rankIndex = 2;
			}
			else if(raidInfo.raidRank.persent <= 1)
			{
				rewardLineList[3].highlightHorizon.SetActive(true);
				rankIndex = 3;
			}
			else if(1 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 5)
			{
				rewardLineList[4].highlightHorizon.SetActive(true);
				rankIndex = 4;
			}
			else if(5 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 8)
			{
				rewardLineList[5].highlightHorizon.SetActive(true);
				rankIndex = 5;
			}
			else if(8 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 10)
			{
				rewardLineList[6].highlightHorizon.SetActive(true);
				rankIndex = 6;
			}
			else if(10 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 20)
			{
				rewardLineList[7].highlightHorizon.SetActive(true);
				rankIndex = 7;
			}
			else if(20 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 30)
			{
				rewardLineList[8].highlightHorizon.SetActive(true);
				rankIndex = 8;
			}
			else if(30 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 40)
			{
				rewardLineList[9].highlightHorizon.SetActive(true);
				rankIndex = 9;
			}
			else if(40 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 50)
			{
				rewardLineList[10].highlightHorizon.SetActive(true);
				rankIndex = 10;
			}
			else if(50 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 60)
			{
				rewardLineList[11].highlightHorizon.SetActive(true);
				rankIndex = 11;
			}
			else if(60 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 70)
			{
				rewardLineList[12].highlightHorizon.SetActive(true);
				rankIndex = 12;
			}
			else if(70 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 80)
			{
				rewardLineList[13].highlightHorizon.SetActive(true);
				rankIndex = 13;
			}
			else if(80 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 90)
			{
				rewardLineList[14].highlightHorizon.SetActive(true);
				rankIndex = 14;
			}
			else if(90 < raidInfo.raidRank.persent && raidInfo.raidRank.persent <= 100)
			{
				rewardLineList[15].highlightHorizon.SetActive(true);
				rankIndex = 15;
			}
		}
		

	}
	
	/// <summary>
	/// The button is disabled before the request is sent, so further taps cannot send another claim
	/// while this one is pending. The coroutine is started by its method name.
	/// </summary>
	IEnumerator GetRewardButtonClick()
	{
		getRewardButton.isEnabled = false;
		
		yield return StartCoroutine( "CallGetRewardApi" );
	}
	
	/// <summary>
	/// Returns the enumerator built by Send. A true result is a successful claim. It marks the
	/// button as finished, shows a popup with the reward from the same cell Show highlighted, plays
	/// a voice clip when the sfx setting is on and clears rewardPossible. Any other result shows a
	/// failure popup.
	/// </summary>
	IEnumerator CallGetRewardApi()
	{
		return ApiRequestFactory.RaidGetReward( raidInfo.raidRunningStatus.statusNum ).Send<object>(
		delegate(object r){
			if(r is bool && (bool)r)
			{
				getRewardButton.isEnabled = false;
				rewardButtonLabel.text = Localization.Localize("RAID_REWARD_END");
				
				string head = Localization.Localize("RAID_REWARD_POPUP_HEAD");
				string tail = Localization.Localize("RAID_REWARD_POPUP_TAIL");
				string nep = raidInfo.comTable[verticalHighLightIndex].rewardNepList[rankIndex].ToString();
				
				if(Constant.Configuration("sfx"))
					AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Voice/voice_best_2", typeof(AudioClip)), gameObject.transform.position);
				
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, head + nep + tail, null, null);

				rewardPossible = false;
			}
			else
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_GET_RAID_REWARD", null, null);
			}
		}, 
		errorHandler);	
	}
	
    /// <summary>
    /// Logs every code. Codes 6001–6013 show a popup whose OK button leaves the screen, and the
    /// method returns true for them. Codes 6009–6013 show the server's message text directly. Every
    /// other code returns false and is not handled here.
    /// </summary>
    private bool errorHandler(int code, string msg)
    {
		Debug.Log("error : " + code);
        switch (code)
        {
		//6001~6013 : raid Error
        case 6001:
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "TIMEOUT_EXPIRED", delegate(){GoMain();}, null);
			return true;
        case 6002:
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_DAMAGE", delegate(){GoMain();}, null);
			return true;
        case 6003:
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_DAMAGE", delegate(){GoMain();}, null);
			return true;
        case 6004:
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_EXPIRE", delegate(){GoMain();}, null);
			return true;	
	    case 6005:
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_PARAMETER", delegate(){GoMain();}, null);
			return true;	
	    case 6006:
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_CHECKSUM", delegate(){GoMain();}, null);
			return true;	
	    case 6007:
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_OVERTIME_ACCOUNTS", delegate(){GoMain();}, null);
			return true;	
	    case 6008:
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_HISTORY_NUM", delegate(){GoMain();}, null);
			return true;
	    case 6009:
	    case 6010:
	    case 6011:
	    case 6012:
	    case 6013:
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, delegate(){GoMain();}, null);
			return true;
        default:
			break;
        }

        return false;
    }

	/// <summary>
	/// Leaves this screen through SceneManager.GoBack.
	/// </summary>
	void GoMain()
    {
        SceneManager.GoBack();
    }
	
	/// <summary>
	/// After half a second, shows the focus marker on the cell chosen by the most recent
	/// InitHighLight, for ranked players only.
	/// </summary>
	IEnumerator FocusHighlightOn()
	{
		yield return new WaitForSeconds(0.5f);
		if(raidInfo.raidRank.rank > 0)
		{
			rewardLineList[rankIndex].focusHighLight[verticalHighLightIndex].gameObject.SetActive(true);
		}		
	}
}
