/*
 * Drives the raid combat-ready screen, where the player picks one of five combat decks, sees its
 * cost and stats, and pays the NEP entry fee when one is due before the raid starts. Show decides
 * the fee from the join count, resets state, then runs Initialize. Initialize loads the inventory
 * if needed before Init, so the DeckType setter can fill the deck. Deck changes pass through
 * combatDeckDelta and are applied by Update. Each deck change refreshes DeckList and then
 * DeckInfo. OnClickGo builds the StageStartParam, takes the fee, and starts the loading scene.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class RaidCombatReadyPanel : PanelBase
{
    public RaidReadyManager raidReadyManager;

    /// <summary>
    /// Nested serializable panel that holds the deck slots and card UI, and shows the deck number,
    /// the deck cost and the page buttons.
    /// </summary>
    [System.Serializable]
    public class DeckListPanel
    {
        public RaidInfo info;

        public UILabel DeckNum = null;
        public UILabel ExpandDeckNum = null;
        public StringFormat DeckCount;
        public UILabel Cost = null;
        public GameObject MonsterList = null;
        public MonsterItem[] Monsters = null;
        public GameObject CardPrefab = null;
        public UIImageButton PrevButton = null;
        public UIImageButton NextButton = null;
        public UIImageButton ExpandDeck = null;

        /// <summary>
        /// Places a monster in each slot when its slot number for this deck type matches the slot's
        /// slotNumber; Find returns the first match or null. A null list empties every slot. A
        /// placed monster has its newCollected flag cleared, and an empty slot hides its card.
        /// </summary>
        public void SetDeck(DeckType type, List<Monster> monsters)
        {
            foreach (MonsterItem mi in Monsters)
            {
                MonsterItem item = mi;
                Monster monster = monsters != null ? monsters.Find(p => p.GetSlotNumber(type) == item.slotNumber) : null;
                if (monster != null)
                {
                    monster.newCollected = false;
                }
                mi.OriginalMonster = monster;
                mi.Monster = monster;
                mi.UI.Card.gameObject.SetActive(monster != null);
            }
        }

        /// <summary>
        /// Returns the filled slots' monsters in slot order, so empty slots leave no gaps.
        /// </summary>
        public List<Monster> GetDeck()
        {
            List<Monster> list = new List<Monster>();

            foreach (MonsterItem mi in Monsters)
            {
                if (mi.Monster != null)
                {
                    list.Add(mi.Monster);
                }
            }

            return list;
        }

        /// <summary>
        /// Builds a CombatDeckSettingPanel cache entry keyed by slot number from the filled slots
        /// only.
        /// </summary>
        public CombatDeckSettingPanel.CacheOriginalCombatDeck GetDeckEntry()
        {
            CombatDeckSettingPanel.CacheOriginalCombatDeck originalDeck = new CombatDeckSettingPanel.CacheOriginalCombatDeck();
            foreach (MonsterItem mi in Monsters)
            {
                if (mi.Monster != null)
                {
                    originalDeck.AddMonster(mi.slotNumber, mi.Monster);
                }
            }

            return originalDeck;
        }

        /// <summary>
        /// The deck number is the enum's integer value. Decks above usableCombatDeckCount show
        /// ExpandDeckNum instead of DeckNum and hide the monster list. For example, with 3 usable
        /// decks, decks 3 and 4 show ExpandDeck, and deck 5 does not because of the num &lt; 5
        /// bound.
        /// </summary>
        public void SetDeckType(Inventory inventory, DeckType deckType)
        {
            int num = ((int)deckType);

            SetDeck(deckType, inventory.GetDeck(deckType));

            Player player = SessionUtil.FindPlayer();
            DeckNum.text = num.ToString();
            DeckCount.Format(player.usableCombatDeckCount);
            if (ExpandDeckNum != null)
            {
                DeckNum.gameObject.SetActive(num <= player.usableCombatDeckCount);
                ExpandDeckNum.text = num.ToString();
                ExpandDeckNum.gameObject.SetActive(num > player.usableCombatDeckCount);
            }
            PrevButton.isEnabled = deckType != DeckType.COMBAT1;
            NextButton.isEnabled = num < player.usableCombatDeckCount;

            if (ExpandDeck != null)
            {
                ExpandDeck.gameObject.SetActive(num >= player.usableCombatDeckCount && num < 5);
            }

            MonsterList.SetActive(num <= player.usableCombatDeckCount);
        }

        /// <summary>
        /// Sums deckCost over the deck and shows it against maxDeckCost, with an NGUI colour tag
        /// between the two. For example, costs 5 and 7 with a maximum of 30 give "12[ffffff]/30".
        /// With no player the maximum shows as 0.
        /// </summary>
        public void Update(List<Monster> monsters)
        {
            int cost = 0;
            Player player = SessionUtil.FindPlayer();
            monsters.ForEach(m =>
            {
                cost += m.deckCost;
            });
            Cost.text = string.Format("{0}[ffffff]/{1}", cost, player == null ? 0 : player.maxDeckCost);
        }

        /// <summary>
        /// Adds a card only to slots that have none, so calling it again on each Init does not
        /// duplicate cards. The card is parented under the slot's "Card" child.
        /// </summary>
        public void CreateCard(bool enableCardSkillIcon = true)
        {
            foreach (MonsterItem mi in Monsters)
            {
                if (mi.UI.Card == null)
                {
                    mi.UI.Card = NGUITools.AddChild(mi.transform.FindChild("Card").gameObject, CardPrefab).GetComponent<MonsterCard>();
                    mi.UI.Card.EnableSkillIcon = enableCardSkillIcon;
                    mi.UI.Card.SlotNumber = mi.slotNumber;
                    mi.AttachCardAction();
                }
            }
        }

        public void HighlightCost()
        {
            if (Cost != null)
            {
                // Reset before Play restarts the scale pulse even if it is already running.
                TweenScale ts = Cost.gameObject.GetComponent<TweenScale>();
                if (ts != null)
                {
                    ts.Reset();
                    ts.Play(true);
                }
            }
        }
    }

    /// <summary>
    /// Nested serializable panel for deck totals; hp and ap keep the last totals so SetBonusLabel
    /// can use them.
    /// </summary>
    [System.Serializable]
    public class DeckInfoPanel
    {
        public UILabel Hp;
        public UILabel AttackPower;
        public UILabel CriticalAttackRate;
        public UILabel CriticalAttackFactor;
        private int hp = 0;
        private int ap = 0;

        /// <summary>
        /// Starts from the player's base HP and attack (or 0 without a player) and adds every
        /// monster's stats. The critical rate is shown as a percentage, so a summed 0.15 becomes
        /// "15.00". This only sets the critical labels, because Hp and AttackPower are written by
        /// SetBonusLabel.
        /// </summary>
        public void Update(List<Monster> monsters)
        {
            Player player = SessionUtil.FindPlayer();
            hp = player != null ? player.baseHp : 0;
            ap = player != null ? player.baseAttackPower : 0;

            double cra = 0.0d, caf = 0.0d;
            foreach (Monster m in monsters)
            {
                MonsterStat stat = m.monsterStat;

                hp += stat.hp;
                ap += stat.attackPower;
                cra += stat.criticalAttackRate;
                caf += stat.criticalAttackFactor;
            }

            CriticalAttackRate.text = string.Format("{0:0.00}", cra * 100);
            CriticalAttackFactor.text = string.Format("{0:0.00}", caf);
        }

        /// <summary>
        /// Needs Update to run first for the current hp and ap. A negative bonus counts as 0. For
        /// example, hp 1000 with addHp 20 shows "1,000[8edb12](+200)".
        /// </summary>
        public void SetBonusLabel(RaidInfo info)
        {
            Hp.text = hp.ToString("N0") + "[8edb12]" + "(+" + ((((float)(info.friendBonus.addHp > 0 ? info.friendBonus.addHp : 0)) / 100) * hp).ToString("N0") + ")";
            AttackPower.text = ap.ToString("N0") + "[8edb12]" + "(+" + ((((float)(info.friendBonus.addAttackPower > 0 ? info.friendBonus.addAttackPower : 0)) / 100) * ap).ToString("N0") + ")";

        }
    }

    public DeckListPanel DeckList = null;
    public DeckInfoPanel DeckInfo = null;
    public UIImageButton PlayButton = null;
    public UILabel PlayFeeLabel = null;

    private Inventory inventory = null;

    private DeckType deckType = DeckType.COMBAT1;
    private StageStartParam param = null;
    public UILabel playCount = null;
    public UILabel nepCostLabel = null;

    public int nepCost = 0;
    /// <summary>
    /// Pending deck step of -1 or +1 set by PrevDeck or NextDeck. Update consumes it and resets it
    /// to 0.
    /// </summary>
    private int combatDeckDelta = 0;

    public GameObject nepPrice = null;
    public GameObject noNepPrice = null;
    public UILabel possibleCountNep = null;
    public UILabel possibleCountNoNep = null;
    public UILabel nepPriceLabel = null;

    /// <summary>
    /// Set once Go succeeds, so repeated taps are ignored. It is cleared only by Show.
    /// </summary>
    private bool toggleButton = false;

    public UILabel friendHpBonusLabel = null;
    public UILabel friendApBonusLabel = null;

    /// <summary>
    /// Yields each frame until SceneManager and the raid info both exist, and then ends.
    /// </summary>
    private IEnumerator Start()
    {
        while (SceneManager == null)
        {
            yield return null;
        }

        while (raidReadyManager.raidInfo == null)
        {
            yield return null;
        }

    }
    /// <summary>
    /// A lastUseCombatDeckNum below 1 becomes deck 1. A value above 5 is rejected by the setter,
    /// which keeps the previous deckType without refreshing the list.
    /// </summary>
    private void Init()
    {
        DeckList.CreateCard();

        Player player = SessionUtil.FindPlayer();
        if (player != null)
        {
            DeckType = (DeckType)(player.lastUseCombatDeckNum < 1 ? 1 : player.lastUseCombatDeckNum);
        }

        if (PlayFeeLabel != null)
        {
            PlayFeeLabel.text = raidReadyManager.raidInfo.nepPoint.ToString();
        }
    }

    public DeckType DeckType
    {
        // Values outside 1 to 5 are ignored. The deck list and stats refresh only once the
        // inventory is loaded, so setting the value earlier just records it.
        set
        {
            if ((int)value >= 1 && (int)value <= 5)
            {
                deckType = value;
                if (inventory != null)
                {
                    DeckList.SetDeckType(inventory, value);
                    UpdateDeckStats();
                }
            }
        }

        get { return deckType; }
    }

    public List<Monster> Deck
    {
        get { return DeckList.GetDeck(); }
    }

    /// <summary>
    /// The order matters: DeckInfo.Update computes the hp and ap that SetBonusLabel reads.
    /// </summary>
    private void UpdateDeckStats()
    {
        List<Monster> deck = Deck;
        DeckList.Update(deck);
        DeckInfo.Update(deck);
        DeckInfo.SetBonusLabel(raidReadyManager.raidInfo);
    }

    private void ChangeDeck(int delta)
    {
        // Clamps before the setter, so pressing next on deck 5 gives 5 + 1 = 6, which clamps to 5.
        DeckType = (DeckType)Mathf.Clamp((int)deckType + delta, 1, 5);
    }

    private void OnLongPressCard(MonsterCard card)
    {
        Monster monster = card.Monster;
        if (monster != null)
        {
            SceneManager.ShowPanel("MonsterInfoPanel", monster);
        }
    }

    /// <summary>
    /// Deck changes requested by the buttons are applied here, at most one step per frame.
    /// </summary>
    void Update()
    {
        if (combatDeckDelta != 0)
        {
            ChangeDeck(combatDeckDelta);
            combatDeckDelta = 0;
        }
    }

    private void PrevDeck()
    {
        combatDeckDelta = -1;
    }

    private void NextDeck()
    {
        combatDeckDelta = 1;
    }

    private void OnClickGo()
    {
        if (toggleButton)
        {
            return;
        }

        // A failed NEP check returns before toggleButton is set, so the player can retry after
        // charging.
        Player player = SessionUtil.FindPlayer();

        //注） 通信エラー時はプレイヤーデータが無いまま突入する、この場合は弾く
        if (player == null)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "DEBUG_MSG_2441", null, null);
            return;
        }

        if (nepCost > 0 && !player.HasMoney(MoneyType.NEP, nepCost))
        {
            SceneManager.PopupChargeMoney(MoneyType.NEP, null, null);
            return;
        }

        toggleButton = true;
        param.dungeonType = StageStartParam.DungeonType.RAID;
        param.deckType = DeckType;
        param.configBGM = Constant.Configuration("bgm");
        param.configSFX = Constant.Configuration("sfx");
        param.configVibrate = Constant.Configuration("vibrate");
        param.raidInfo = raidReadyManager.raidInfo;

        if (nepCost > 0)
        {
            // The fee is applied as a negative amount, and the header shows the new balance.
            player.TakTakMoney(MoneyType.NEP, -nepCost);
            SceneManager.Instance.HeaderPanel.NepPanel.SetValue(player.nep);
        }

        raidReadyManager.raidReadyRemainTimer.Stop();

        SceneManager.HeaderPanel.AnimateLastChange();
        // When this returns true, the stage is not started here and toggleButton stays set.
        if (SceneManager.SmartAdviceOnLeave(param))
        {
            return;
        }

        StartCoroutine(StartStage(param));
    }

    private IEnumerator StartStage(StageStartParam param)
    {
        // Waits one second before loading the scene.
        yield return new WaitForSeconds(1.0f);
        SceneManager.GoToScene("loading", param);
    }

    public StageStartParam GetParam()
    {
        return param;
    }

    private void OnPressSkill(Monster monster, bool pressed)
    {
        if (monster != null && pressed)
        {
            SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(monster.combatSkill);
        }
    }

    /// <summary>
    /// Join counts 0 to 8 are free and show the remaining free entries out of 9, so joinCount 4
    /// shows "5/9". Counts 9 to 11 charge nepPoint and show the remaining paid entries out of 3, so
    /// joinCount 10 shows "2/3". At 12 or more it shows "0/3", and nepCost is left at 0. With no
    /// history it shows "9/9".
    /// </summary>
    public override void Show(params object[] param)
    {
        this.param = new StageStartParam();
        nepCost = 0;
        toggleButton = false;
        if (raidReadyManager.raidInfo.playerRaidHistory != null)
        {

            if (raidReadyManager.raidInfo.playerRaidHistory.joinCount < 12)
            {
                if (raidReadyManager.raidInfo.playerRaidHistory.joinCount < 9)
                {
                    nepPrice.SetActive(false);
                    possibleCountNoNep.text = (9 - raidReadyManager.raidInfo.playerRaidHistory.joinCount).ToString() + "/9";
                    noNepPrice.SetActive(true);
                }
                else
                {
                    noNepPrice.SetActive(false);
                    possibleCountNep.text = (12 - raidReadyManager.raidInfo.playerRaidHistory.joinCount).ToString() + "/3";
                    nepPriceLabel.text = raidReadyManager.raidInfo.nepPoint.ToString();
                    nepPrice.SetActive(true);
                    nepCost = raidReadyManager.raidInfo.nepPoint;
                }
            }
            else
            {
                noNepPrice.SetActive(false);
                possibleCountNep.text = "0/3";
                nepPriceLabel.text = raidReadyManager.raidInfo.nepPoint.ToString();
                nepPrice.SetActive(true);
            }
        }
        else
        {
            nepPrice.SetActive(false);
            possibleCountNoNep.text = "9/9";
            noNepPrice.SetActive(true);
        }
        raidReadyManager.raidReadyRemainTimer.gameObject.SetActive(true);

        base.Show();
        StartCoroutine(Initialize());
    }

    public override void Restore(object param)
    {
        // Shows the timer again, since the card long-press hides it before opening the info panel.
        raidReadyManager.raidReadyRemainTimer.gameObject.SetActive(true);
        base.Restore(param);
    }

    /// <summary>
    /// The inventory must be set before Init, because the DeckType setter skips the deck refresh
    /// while the inventory is null.
    /// </summary>
    private IEnumerator Initialize()
    {
        inventory = SceneManager.Inventory;
        if (inventory == null)
        {
            yield return StartCoroutine(SceneManager.LoadInventory());
            inventory = SceneManager.Inventory;
        }

        Init();

        foreach (MonsterItem m in DeckList.Monsters)
        {
            // Each level is checked for null, so a slot without UI or a card does nothing on long
            // press.
            m.LongPressAction = (obj) =>
            {
                if (obj != null)
                {
                    if (obj.UI != null)
                    {
                        if (obj.UI.Card != null)
                        {
                            //SnsQuestInfoPanelがPopupPanelを開いた時のために一時非表示にする。
                            raidReadyManager.raidReadyRemainTimer.gameObject.SetActive(false);

                            OnLongPressCard(obj.UI.Card);
                        }
                    }
                }
            };

            if (m.UI != null)
            {
                if (m.UI.Card != null)
                {
                    // A long press on the card itself opens the info panel directly, without
                    // hiding the timer.
                    m.UI.Card.LongPressAction = OnLongPressCard;
                }
            }

            // The popup opens only on press, not on release, and only when the monster has a
            // combat skill.
            m.PressSkillAction = (arg1, arg2) =>
            {
                if (arg1.Monster.combatSkill != null && arg2)
                {
                    SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(arg1.Monster.combatSkill);
                }
            };
        }
    }

    private void OnClickStatInfo()
    {
        SceneManager.Popup("PopupIconInfo").Show();
    }

    /// <summary>
    /// Shows the raw percentages, such as "+20%", without applying them to the stats.
    /// </summary>
    public void SetFriendBonus(RaidInfo info)
    {
        friendApBonusLabel.text = "+" + info.friendBonus.addAttackPower.ToString() + "%";
        friendHpBonusLabel.text = "+" + info.friendBonus.addHp.ToString() + "%";
    }
}
