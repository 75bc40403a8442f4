/*
 * Loads the raid's data from the server behind a loading popup, fills the attempt, damage, rank
 * and reward labels, and then picks a display state from the server's raid status. Start runs the
 * API coroutines one after another, and each callback writes into the shared raidInfo. The
 * raidState setter applies each state's visuals: PEACE greys the screen out, COMBAT plays the raid
 * music and shows the live monster, and BOSS_KILLED shows the clear titles and a blacked-out
 * monster. RaidReadyRemainTimer calls RaidTimeOver when its countdown hits zero, which switches a
 * running raid to BOSS_KILLED.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Support;
using Zenrilin.Model;

public class RaidReadyManager : PanelBase
{
    /// <summary>
    /// Backing field for raidState; inside this class only the setter assigns it, and only after
    /// that state's visuals have been applied.
    /// </summary>
    [SerializeField]
    RaidState state;

    /// <summary>
    /// There is no check for an unchanged value, so assigning the current state again reapplies all
    /// of its visuals and restarts its music.
    /// </summary>
    public RaidState raidState
    {
        get { return state; }
        set
        {
            switch (value)
            {
                // PEACE never reads raidInfo, so Start can use it even when raidInfo is null.
                case RaidState.PEACE:
                    raidReadyRemainTimer.gameObject.SetActive(false);
                    peaceTitle.SetActive(true);
                    clearTitle.SetActive(false);
                    raidReadyMonsterInfo.gameObject.SetActive(false);
                    damageSumButton.isEnabled = false;
                    rewardButton.isEnabled = false;
                    combatReadyButton.isEnabled = false;
                    damageSumLabel.text = "-";
                    minDamageLabel.text = "Min    -   ";
                    nepLabel.text = "   -";
                    rankLabel.text = "-";
                    possibleCombatCountLabelNoNep.text = "- / -";

                    foreach (var icon in nepIcons)
                    {
                        icon.color = new Color(0.3f, 0.3f, 0.3f, 1f);
                    }

                    bg.color = new Color(1f, 1f, 1f, 1f);
                    bg.GetComponent<TweenColor>().enabled = false;

                    for (int i = 0; i < monsterSprites.Count; i++)
                    {
                        monsterSprites[i].gameObject.SetActive(false);
                    }

                    state = value;
                    break;
                // COMBAT needs raidInfo.raidMonster to be set, and monsterNum is treated as
                // 1-based: monsterNum 3 lights monsterSprites[2].
                case RaidState.COMBAT:
                    MusicManager.SetBGM(false);
                    if ((bool)Zenrilin.Support.Constant.Configuration("bgm"))
                    {
                        audioSource.clip = bgmRaid;
                        audioSource.Play();
                    }
                    raidReadyRemainTimer.gameObject.SetActive(true);
                    peaceTitle.SetActive(false);
                    clearTitle.SetActive(false);
                    raidReadyMonsterInfo.gameObject.SetActive(true);
                    damageSumButton.isEnabled = true;
                    rewardButton.isEnabled = true;
                    combatReadyButton.isEnabled = true;

                    // A joinCount of 12 or more disables the combat button, which matches the
                    // 12-attempt limit that Start shows in the price labels.
                    if (raidInfo.playerRaidHistory != null)
                    {
                        if (raidInfo.playerRaidHistory.joinCount > 11)
                        {
                            combatReadyButton.isEnabled = false;
                        }
                    }
                    bg.color = new Color(188f / 255f, 0f, 0f);
                    bg.GetComponent<TweenColor>().enabled = true;

                    monsterSprites[raidInfo.raidMonster.monsterNum - 1].color = new Color(1f, 1f, 1f);
                    monsterSprites[raidInfo.raidMonster.monsterNum - 1].gameObject.SetActive(true);

                    state = value;
                    break;
                // BOSS_KILLED plays the end sound and the raid music, shows the clear title and
                // draws the monster's sprite in black.
                case RaidState.BOSS_KILLED:
                    MusicManager.SetBGM(false);

                    if ((bool)Zenrilin.Support.Constant.Configuration("sfx"))
                    {
                        AudioSource.PlayClipAtPoint(raidEndClip, gameObject.transform.position);
                    }

                    if ((bool)Constant.Configuration("bgm"))
                    {
                        audioSource.clip = bgmRaid;
                        audioSource.Play();
                    }
                    raidReadyRemainTimer.gameObject.SetActive(true);
                    peaceTitle.SetActive(false);
                    clearTitle.SetActive(true);

                    accountingTitle.SetActive(false);
                    rewardingTitle.SetActive(false);

                    // ACCOUNTS shows the accounting title, and any other status (END, for example)
                    // shows the rewarding title.
                    if(raidInfo.raidRunningStatus.raidStatus == RaidStatus.ACCOUNTS)
                    {
                        accountingTitle.SetActive(true);
                        rewardingTitle.SetActive(false);
                    }
                    else
                    {
                        accountingTitle.SetActive(false);
                        rewardingTitle.SetActive(true);
                    }
                    raidReadyMonsterInfo.gameObject.SetActive(false);

                    // Brings this panel forward and resets the panel history when another panel is
                    // current, so a raid that ends while the player is elsewhere still shows its
                    // result here.
                    if (!(SceneManager.GetCurrentPanel() is RaidReadyManager))
                    {
                        SceneManager.ShowPanel("RaidReadyManager", null);
                        SceneManager.ResetPanelHistory();
                    }
                    
                    damageSumButton.isEnabled = true;
                    rewardButton.isEnabled = true;
                    combatReadyButton.isEnabled = false;
                    
                    // Needs at least two entries in nepIcons.
                    nepIcons[1].color = new Color(0.3f, 0.3f, 0.3f, 1f);
                    bg.color = new Color(188f / 255f, 0f, 0f);
                    bg.GetComponent<TweenColor>().enabled = true;

                    monsterSprites[raidInfo.raidMonster.monsterNum - 1].color = new Color(0f, 0f, 0f);
                    monsterSprites[raidInfo.raidMonster.monsterNum - 1].gameObject.SetActive(true);

                    state = value;
                    break;
                // NONE stores the value and changes no visuals.
                case RaidState.NONE:

                    state = value;
                    break;
            }
        }
    }

    public AudioSource audioSource;
    public AudioClip bgmRaid, bgmPeace, raidEndClip;
    public UISprite bg;

    public List<UISprite> monsterSprites;

    public RaidReadyRemainTimer raidReadyRemainTimer;

    public RaidReadyMonsterInfo raidReadyMonsterInfo;

    public UIImageButton damageSumButton;
    public UILabel damageSumLabel;

    public UILabel minDamageLabel;
    public RaidDamageSumPanel raidDamageSumPanel;

    public UIImageButton rewardButton;
    public UILabel rankLabel;
    public UILabel nepLabel;
    public RaidRewardPanel raidRewardPanel;

    public UIImageButton combatReadyButton;
    public GameObject combatReadyNepPrice;
    public GameObject combatReadyNoNepPrice;
    public UILabel playFeeNepLabel;
    public UILabel possibleCombatCountLabel;
    public UILabel possibleCombatCountLabelNoNep;
    public RaidCombatReadyPanel raidCombatReadyPanel;

    public GameObject peaceTitle;
    public GameObject clearTitle;
    public GameObject accountingTitle;
    public GameObject rewardingTitle;
    public UILabel rewardingLabel;

    public List<UISprite> nepIcons;

    public RaidInfo raidInfo;

    /// <summary>
    /// The param arguments are dropped, and base.Show is called without them.
    /// </summary>
    public override void Show(params object[] param)
    {
        base.Show();
    }

    /// <summary>
    /// Runs as a coroutine, so each API call finishes before the next one starts, and the state is
    /// chosen only after all of them are done.
    /// </summary>
    private IEnumerator Start()
    {
        SceneManager.HeaderPanel.Options = HeaderOptions;
        SceneManager.Popup("LoadingPopup").Show();
        SceneManager.Popup("LoadingPopup").DimBG.SetActive(true);
        SceneManager.Popup("LoadingPopup").DimBG.GetComponent<UISprite>().alpha = 1f;


        // raidInfo is assigned only by the success callback of CallRaidInfoApi.
        yield return StartCoroutine("CallRaidInfoApi");
        if (raidInfo != null)
        {
            // CallRaidHistoryListApi reads raidRunningStatus.statusNum, so it is only requested
            // when raidRunningStatus is set.
            if (raidInfo.raidRunningStatus != null || raidInfo.raidMonster != null || raidInfo.raidRank != null)
            {
                if (raidInfo.raidRunningStatus != null)
                {
                    yield return StartCoroutine("CallRaidHistoryListApi");
                }
                // The friend bonus and the reward table are fetched whenever any of the three
                // parts came back, even if the running status is missing.
                yield return StartCoroutine("CallRaidFriendBonusApi");
                yield return StartCoroutine("CallRaidRewardInfoApi");
            }
            SceneManager.Popup("LoadingPopup").Hide();

            if (raidInfo.enable)
            {
                if (raidInfo.comTable != null)
                {
                    foreach (var com in raidInfo.comTable)
                    {
                        com.SetRewardNep();
                    }
                }

                // Under 9 joins the attempts are free; at 9 to 11 they cost nepPoint; at 12 or
                // more none are left. For example, joinCount 4 shows "5/9", and joinCount 10 shows
                // "2/3" with the fee.
                if (raidInfo.playerRaidHistory != null)
                {
                    if (raidInfo.playerRaidHistory.joinCount < 12)
                    {
                        if (raidInfo.playerRaidHistory.joinCount < 9)
                        {
                            combatReadyNepPrice.SetActive(false);
                            possibleCombatCountLabelNoNep.text = (9 - raidInfo.playerRaidHistory.joinCount).ToString() + "/9";
                            combatReadyNoNepPrice.SetActive(true);
                        }
                        else
                        {
                            combatReadyNoNepPrice.SetActive(false);
                            possibleCombatCountLabel.text = (12 - raidInfo.playerRaidHistory.joinCount).ToString() + "/3";
                            playFeeNepLabel.text = raidInfo.nepPoint.ToString();
                            combatReadyNepPrice.SetActive(true);
                        }
                    }
                    else
                    {
                        combatReadyNoNepPrice.SetActive(false);
                        possibleCombatCountLabel.text = "0/3";
                        playFeeNepLabel.text = raidInfo.nepPoint.ToString();
                        combatReadyNepPrice.SetActive(true);
                        combatReadyButton.isEnabled = false;
                    }

                    // "N0" adds thousands separators, so 1234567 shows as "1,234,567".
                    damageSumLabel.text = raidInfo.playerRaidHistory.raidDamage.ToString("N0");
                }
                else
                {
                    // With no history the player counts as having used no attempts: "9/9" free
                    // tries and a damage of 0.
                    combatReadyNepPrice.SetActive(false);
                    possibleCombatCountLabelNoNep.text = "9/9";
                    combatReadyNoNepPrice.SetActive(true);
                    damageSumLabel.text = "0";
                }

                // GetRewardNep runs after SetRewardNep has been called on every comTable row
                // above.
                if (raidInfo.raidMonster != null)
                {
                    raidReadyMonsterInfo.Init(raidInfo);
                    raidReadyRemainTimer.Init(raidInfo, this);
                    raidDamageSumPanel.Init(raidInfo);
                    raidCombatReadyPanel.SetFriendBonus(raidInfo);

                    minDamageLabel.text = "Min " + raidInfo.raidMonster.minDamage.ToString("N0");

                    nepLabel.text = raidRewardPanel.GetRewardNep(raidInfo).ToString();
                }                

                // Can call raidDamageSumPanel.Init a second time, now with the history list that
                // CallRaidHistoryListApi filled in.
                if (raidInfo.raidHistories != null)
                {
                    if (raidInfo.raidHistories.Count > 0)
                    {
                        raidDamageSumPanel.Init(raidInfo);
                    }
                }

                if (raidInfo.raidRank != null)
                {
                    // Ranks above 50 are shown as a percentage. With "##.#", 12.34 shows as
                    // "12.3%" and 0.5 shows as ".5%", because "#" digits are optional.
                    if (raidInfo.raidRank.rank > 50)
                    {
                        rankLabel.text = raidInfo.raidRank.persent.ToString("##.#") + "%";
                    }
                    else
                    {
                        rankLabel.text = raidInfo.raidRank.rank.ToString() + Localization.Localize("RANK");
                    }
                }

                if (raidInfo.raidRunningStatus != null)
                {
                    // END and ACCOUNTS count as killed and EXPIRED as peace; every other status,
                    // RUNNING included, means combat.
                    if (raidInfo.raidRunningStatus.raidStatus == RaidStatus.END || raidInfo.raidRunningStatus.raidStatus == RaidStatus.ACCOUNTS)
                    {
                        raidState = RaidState.BOSS_KILLED;
                    }
                    else if (raidInfo.raidRunningStatus.raidStatus == RaidStatus.EXPIRED)
                    {
                        raidState = RaidState.PEACE;
                    }
                    else
                    {
                        raidState = RaidState.COMBAT;
                    }
                }
                else
                {
                    raidState = RaidState.PEACE;
                }

            }
            else
            {
                // A raid that is not enabled is shown as peace, whatever data came back.
                raidState = RaidState.PEACE;
            }
        }
        else
        {
            // The loading popup is hidden here too, because the branch above that hides it does
            // not run when raidInfo is null.
            raidState = RaidState.PEACE;
            SceneManager.Popup("LoadingPopup").Hide();
        }
    }

    /// <summary>
    /// Returns the request's enumerator for Start to yield on; the error delegate passes on
    /// whatever ErrorHandler returns.
    /// </summary>
    IEnumerator CallRaidInfoApi()
    {
        return ApiRequestFactory.RaidInfomation()
        .Send<RaidInfo>((r) =>
        {
            raidInfo = r;
        },
        (code, msg) =>
        {
            return ErrorHandler(code, msg);
        });
    }

    IEnumerator CallRaidHistoryListApi()
    {
        // Reads raidRunningStatus.statusNum, so it must be non-null; a null response leaves
        // raidHistories unchanged.
        return ApiRequestFactory.RaidHistory(raidInfo.raidRunningStatus.statusNum)
        .Send<List<PlayerRaidHistory>>((r) =>
        {
            if (r != null)
            {
                raidInfo.raidHistories = r;
            }
        });
    }

    IEnumerator CallRaidFriendBonusApi()
    {
        return ApiRequestFactory.RaidFriendBonus(raidInfo)
        .Send<RaidFriendBonus>((r) =>
        {
            raidInfo.friendBonus = r;
        });
    }

    IEnumerator CallRaidRewardInfoApi()
    {
        return ApiRequestFactory.RaidRewardInfo()
        .Send<List<RaidRewardComtable>>((r) =>
        {
            raidInfo.comTable = r;
        });
    }

    /// <summary>
    /// Shows a popup for codes 6001 to 6013 and returns true. Codes 6009 to 6013 show the server's
    /// message text instead of a fixed key. Code 500 returns true with no popup, and every other
    /// code returns false.
    /// </summary>
    private bool ErrorHandler(int code, string msg)
    {
        switch (code)
        {
            case 6001:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "TIMEOUT_EXPIRED");
                return true;
            case 6002:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_DAMAGE");
                return true;
            case 6003:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_DAMAGE");
                return true;
            case 6004:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_EXPIRE");
                return true;
            case 6005:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_PARAMETER");
                return true;
            case 6006:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_CHECKSUM");
                return true;
            case 6007:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_OVERTIME_ACCOUNTS");
                return true;
            case 6008:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_HISTORY_NUM");
                return true;
            case 6009:
            case 6010:
            case 6011:
            case 6012:
            case 6013:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg);
                return true;
            case 500:
                return true;
            default:
                return false;
        }
    }

    public void RefreshRaidInfo()
    {
    }

    /// <summary>
    /// Only a RUNNING status is changed locally to ACCOUNTS, so the BOSS_KILLED visuals then show
    /// the accounting title; raidRunningStatus must be non-null.
    /// </summary>
    public void RaidTimeOver()
    {
        if (raidInfo.raidRunningStatus.raidStatus == RaidStatus.RUNNING)
        {
            raidInfo.raidRunningStatus.raidStatus = RaidStatus.ACCOUNTS;
            raidState = RaidState.BOSS_KILLED;
        }
    }

    void DamageSumButtonClick()
    {
        raidDamageSumPanel.gameObject.SetActive(true);
    }

    void DamageSumPanelOff()
    {
        raidDamageSumPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The reward panel opens only while the damage-sum panel is hidden, so the two never overlap.
    /// </summary>
    void RewardButtonClick()
    {
        if (!raidDamageSumPanel.gameObject.activeSelf)
        {
            SceneManager.ShowPanel("RaidRewardPanel", raidInfo);
        }
    }

    /// <summary>
    /// Opens the combat-ready panel without passing raidInfo.
    /// </summary>
    void CombatButtonClick()
    {
        SceneManager.ShowPanel("RaidCombatReadyPanel");
    }
}
