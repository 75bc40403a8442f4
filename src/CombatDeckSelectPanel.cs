/*
 * Runs the pre-battle screen where the player picks one of the combat decks, checks its cost and
 * summed stats, toggles elixirs and starts the stage. Show stores the StageStartParam and starts
 * Initialize, which loads the inventory if needed and then calls Init. Init builds the slot cards,
 * selects the last-used deck and lays out fee labels and buttons for either a normal stage or the
 * tower. Setting DeckType refills DeckListPanel and recomputes the cost and stat readouts, while
 * the prev and next buttons only queue a step that Update applies. Elixir toggles recompute the
 * NEP and TUNE totals, which OnClickGo checks, charges and writes into the param before loading.
 */
using UnityEngine;
using System;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Support;
using LitJson;
using System.Collections.Generic;

[AddComponentMenu("Zenrilin/Panel/CombatDeckSelectPanel")]
public class CombatDeckSelectPanel : PanelBase
{
    /// <summary>
    /// Widgets of the deck slot list; monsters are matched to slots by each MonsterItem's
    /// slotNumber, both when filling the slots and when reading them back.
    /// </summary>
    [Serializable]
    public class DeckListPanel
    {
        public UILabel DeckNum;
        public UILabel ExpandDeckNum;
        public StringFormat DeckCount;
        public UILabel Cost;
        public GameObject MonsterList;
        public MonsterItem[] Monsters;

        public GameObject CardPrefab;
        public UIImageButton PrevButton;
        public UIImageButton NextButton;
        public UIImageButton ExpandDeck;

        /// <summary>
        /// For each slot, takes the first monster whose slot number for this deck type equals the
        /// slot's slotNumber. A null list or no match leaves the slot empty and hides its card.
        /// Cards must already exist, so CreateCard has to run first.
        /// </summary>
        public void SetDeck(DeckType type, List<Monster> monsters)
        {
            foreach (MonsterItem mi in Monsters)
            {
                var m = monsters == null ? null : monsters.Find(p => p.GetSlotNumber(type) == mi.slotNumber);

                if (m != null)
                    m.newCollected = false;
                // OriginalMonster and Monster start out as the same monster.
                mi.OriginalMonster = m;
                mi.Monster = m;

                mi.UI.Card.gameObject.SetActive(m != null);
            }
        }

        /// <summary>
        /// Keeps the order of the Monsters array and skips empty slots, so a deck with 2 of 5 slots
        /// filled yields a list of 2.
        /// </summary>
        public List<Monster> GetDeck()
        {
            List<Monster> monsters = new List<Monster>();
            foreach (MonsterItem item in Monsters)
            {
                if (item.Monster != null)
                    monsters.Add(item.Monster);
            }
            return monsters;
        }

        /// <summary>
        /// Only filled slots go into the cache, keyed by their slot number.
        /// </summary>
        public CombatDeckSettingPanel.CacheOriginalCombatDeck GetDeckEntry()
        {
            CombatDeckSettingPanel.CacheOriginalCombatDeck combatDeckCache = new CombatDeckSettingPanel.CacheOriginalCombatDeck();

            foreach (MonsterItem item in Monsters)
            {
                if (item.Monster != null)
                    combatDeckCache.AddMonster(item.slotNumber, item.Monster);
            }
            return combatDeckCache;
        }

        /// <summary>
        /// deckNum is the enum's integer value, compared directly with the player's
        /// usableCombatDeckCount below.
        /// </summary>
        public void SetDeckType(Inventory inventory, DeckType deckType)
        {
            int deckNum = (int)deckType;
            SetDeck(deckType, inventory.GetDeck(deckType));
        
            Player player = SessionUtil.FindPlayer();
        
            DeckNum.text = deckNum.ToString();
            DeckCount.Format(player.usableCombatDeckCount);

            if (ExpandDeckNum != null)
            {
                // With 3 usable decks, decks up to 3 show DeckNum and their monster list, while
                // decks 4 and 5 show ExpandDeckNum instead.
                DeckNum.gameObject.SetActive(deckNum <= player.usableCombatDeckCount);
                ExpandDeckNum.text = deckNum.ToString();
                ExpandDeckNum.gameObject.SetActive(deckNum > player.usableCombatDeckCount);
            }
        
            // Prev is disabled only on COMBAT1, and Next is disabled once the deck number reaches
            // the usable count, so paging stops at the last unlocked deck.
            PrevButton.isEnabled = deckType != DeckType.COMBAT1;
            NextButton.isEnabled = deckNum < player.usableCombatDeckCount;
            if (ExpandDeck != null)
            {
                // With 3 usable decks, ExpandDeck shows on decks 3 and 4 but not on 5.
                ExpandDeck.gameObject.SetActive(deckNum >= player.usableCombatDeckCount && deckNum < 5);
            }
            MonsterList.SetActive(deckNum <= player.usableCombatDeckCount);
        }

        /// <summary>
        /// Sums deckCost over the given monsters and shows it against maxDeckCost, with 0 as the
        /// maximum when there is no player. Costs 4, 5 and 6 with a maximum of 30 give
        /// "15[ffffff]/30", where the tag is an NGUI color that turns the "/30" white.
        /// </summary>
        public void Update(List<Monster> monsters)
        {
            int cost = 0;
            Player player = SessionUtil.FindPlayer();
            monsters.ForEach(m => cost += m.deckCost);
            Cost.text = string.Format("{0}[ffffff]/{1}", cost, player == null ? 0 : player.maxDeckCost);
        }
        /// <summary>
        /// Creates a card only for slots that have none, so repeated calls add nothing. Each card
        /// goes under the slot's child named "Card", and AttachCardAction wires the new card to its
        /// item.
        /// </summary>
        public void CreateCard(bool enableCardSkillIcon = true)
        {
            foreach(MonsterItem item in Monsters)
            {
                if (item.UI.Card == null)
                {
                    item.UI.Card = NGUITools.AddChild(item.transform.FindChild("Card").gameObject, CardPrefab).GetComponent<MonsterCard>();
                    item.UI.Card.EnableSkillIcon = enableCardSkillIcon;
                    item.UI.Card.SlotNumber = item.slotNumber;
                    item.AttachCardAction();
                }
            }
        }
        /// <summary>
        /// Restarts the cost label's TweenScale from its start, if the label and tween both exist.
        /// </summary>
        public void HighlightCost()
        {
            if (Cost != null)
            {
                var tweener = Cost.gameObject.GetComponent<TweenScale>();
                if (tweener != null)
                {
                    tweener.Reset();
                    tweener.Play(true);
                }
            }
        }
    }

    [Serializable]
    public class DeckInfoPanel
    {
        public UILabel Hp;
        public UILabel AttackPower;
        public UILabel CriticalAttackRate;
        public UILabel CriticalAttackFactor;

        /// <summary>
        /// Starts from the player's base HP and attack (0 without a player) and adds each monster's
        /// stat block. Rate and factor start at 0 and are plain sums, so a summed rate of 0.125
        /// shows "12.50".
        /// </summary>
        public void Update(List<Monster> monsters)
        {
            Player player = SessionUtil.FindPlayer();

            int hp = player != null ? player.baseHp : 0;
            int attackPower = player != null ? player.baseAttackPower : 0;
            double criticalRate = 0;
            double criticalFactor = 0;

            foreach (Monster m in monsters)
            {
                MonsterStat s = m.monsterStat;
                hp += s.hp;
                attackPower += s.attackPower;
                criticalRate += s.criticalAttackRate;
                criticalFactor += s.criticalAttackFactor;
            }

            // CriticalRate, critical Factor.
            // Value: * 100, fraction point 2p. [00.00]
            Hp.text = string.Format("{0:#,0}", hp);
            AttackPower.text = string.Format("{0:#,0}", attackPower);
            CriticalAttackRate.text = string.Format("{0:0.00}", criticalRate * 100);
            CriticalAttackFactor.text = string.Format("{0:0.00}", criticalFactor);
        }
    }

    /// <summary>
    /// One elixir toggle; its border and use label are shown exactly while it is selected.
    /// </summary>
    [Serializable]
    public class Elixir
    {
        public GameObject layer;
        public GameObject border;
        public UILabel priceLabel;
        public UILabel useLabel;

        public string name;
        public string desc;
        public int price;
        public MoneyType type;
        private bool selected = false;
        
        /// <summary>
        /// Resets the selection through the field, not the property, so the border and label are
        /// hidden here directly. The price is shown with thousands grouping.
        /// </summary>
        public void Init(MoneyType type, int price, string name, string desc)
        {
            this.type = type;
            this.price = price;
            this.name = name;
            this.desc = desc;
            border.SetActive(false);
            useLabel.gameObject.SetActive(false);
            selected = false;
            priceLabel.text = price.ToString("N0");   
        }
        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
                border.SetActive(selected);
                useLabel.gameObject.SetActive(selected);
            }
        }
    }

    public DeckListPanel DeckList;
    public DeckInfoPanel DeckInfo;
    public UIImageButton PlayButton;
    public UILabel PlayFeeLabel;
    public UISprite PlayFeeSprite;
    public UILabel elixirName;
    public UILabel elixirDesc;
    public GameObject eventStageDescription;

    /// <summary>
    /// Assigned in Initialize; while it is null, the DeckType setter only stores the type.
    /// </summary>
    private Inventory inventory;
    /// <summary>
    /// Stays NONE until Init picks a deck.
    /// </summary>
    private DeckType deckType = DeckType.NONE;
    private StageStartParam param;

    public Elixir[] elixirs;
    public GameObject buttonCombatNormal;
    public GameObject buttonCombatNep;
    public GameObject buttonCombatCostAndEntCount;
    public UILabel buttonEnterCountLabel;
    public GameObject costAndEntCountNep;
    public UILabel costAndEntCountNepLabel;
    public GameObject costAndEntCountFee;
    public UILabel costAndEntCountFeeLabel;
    public UILabel PlayFeeLabel2;
    public UILabel playFeeNep;
    public GameObject hardmodeTag;
    public UILabel stageLabel;
    public UISprite stageSprite;
    public GameObject towerTimerObject;
    public UILabel towerRemainTimeLabel;
    /// <summary>
    /// Copied from the param in tower mode and polled by UpdateTowerLeftTime.
    /// </summary>
    private TowerInTheSkyInformation towerInformation;

    /// <summary>
    /// Page step queued by PrevDeck or NextDeck and consumed once by Update.
    /// </summary>
    private int combatDeckDelta;
    /// <summary>
    /// The stage's NEP fee plus the prices of selected NEP elixirs, recomputed by
    /// CalculateElixirPrice and charged in OnClickGo.
    /// </summary>
    public int elixirNepPrice;
    /// <summary>
    /// Selected TUNE elixirs only; the stage's playFee is added separately wherever TUNE is
    /// checked, shown or charged.
    /// </summary>
    public int elixirTunePrice;
    private bool toggleButton = false;

    /// <summary>
    /// Yields one frame at a time until SceneManager has been assigned.
    /// </summary>
    System.Collections.IEnumerator Start()
    {
        while (SceneManager == null)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Cards are created before DeckType is set, because setting it runs SetDeck, which toggles the
    /// card objects. A lastUseCombatDeckNum below 1 falls back to deck 1.
    /// </summary>
    void Init()
    {
        DeckList.CreateCard();
        Player player = SessionUtil.FindPlayer();
    
        if (player != null)
        {
            DeckType = (DeckType)(player.lastUseCombatDeckNum < 1 ? 1 : player.lastUseCombatDeckNum);
        }
        if (PlayFeeLabel != null)
        {
            PlayFeeLabel.text = (param.stage == null) ? "0" : param.stage.playFee.ToString ("N0");
            PlayFeeLabel2.text = (param.stage == null) ? "0" : param.stage.playFee.ToString ("N0");
            playFeeNep.text = (param.stage == null) ? "0" : param.stage.playFeeNep.ToString ("N0");
            // The tower shows its fees on the combined cost-and-entry-count button instead.
            if (param.dungeonType == StageStartParam.DungeonType.TOWER)
            {
                costAndEntCountFeeLabel.text = (param.stage == null) ? "0" : param.stage.playFee.ToString ("N0");
                costAndEntCountNepLabel.text = (param.stage == null) ? "0" : param.stage.playFeeNep.ToString ("N0");
            }
        }
        // 여기서 리스트 초기화
        if (param != null && param.stage != null)
        {
            // Fixed order: 0 power, 1 HP, 2 shield, 3 time. OnClickGo reads Selected back in the
            // same order. CalculateElixirPrice then rewrites the fee labels set above.
            elixirs[0].Init(param.stage.powerElixirMoneyType, param.stage.powerElixirPrice, "ELIXIR1", "ELIXIR1_DESC");
            elixirs[1].Init(param.stage.hpElixirMoneyType, param.stage.hpElixirPrice, "ELIXIR2", "ELIXIR2_DESC");
            elixirs[2].Init(param.stage.shieldMasterMoneyType, param.stage.shieldMasterPrice, "ELIXIR3", "ELIXIR3_DESC");
            elixirs[3].Init(param.stage.timeElixirMoneyType, param.stage.timeElixirPrice, "ELIXIR4", "ELIXIR4_DESC");
            hardmodeTag.SetActive(param.hard && !(param.dungeonType == StageStartParam.DungeonType.TOWER));
            CalculateElixirPrice();

        } else
        {
            // Without a stage, every elixir row is hidden.
            foreach (Elixir elixir in elixirs)
            {
                elixir.layer.SetActive(false);
            }
        }
        // param.stage is checked for null here, like the guarded branch above, so a missing stage
        // hides the description.
        this.eventStageDescription.SetActive(param.stage != null && param.stage.dailyEvent && Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.EVENT_STAGE);

        if (param.dungeonType != StageStartParam.DungeonType.TOWER)
        {
            // Theme 2 stage 7 shows "2-7" with sprite "theme2". The NEP start button replaces the
            // normal one whenever the stage has an NEP fee.
            stageLabel.text = string.Format("{0}-{1}", param.stage.themeNum, param.stage.stageNum);
            stageSprite.spriteName = string.Format("theme{0}", param.stage.themeNum);
            buttonCombatNep.SetActive(param.stage.playFeeNep > 0);
            buttonCombatNormal.SetActive(param.stage.playFeeNep <= 0);
            buttonCombatCostAndEntCount.SetActive(false);
        }
        else
        {
            // The tower allows five entries. A joinCount of 2 shows "3[aaaaaa]/5", with the "/5"
            // in gray, and the button is disabled once joinCount exceeds 4.
            buttonEnterCountLabel.text = (5 - param.joinCount).ToString() + "[aaaaaa]/5";
            buttonCombatCostAndEntCount.SetActive(true);
            if (param.joinCount > 4)
            {
                buttonCombatCostAndEntCount.GetComponent<UIImageButton>().isEnabled = false;
            }
            stageLabel.text = Localization.Localize("TOWER_TITLE");
            stageLabel.gameObject.transform.localScale = new Vector3 (26, 26, 1);
            stageLabel.gameObject.transform.localPosition = new Vector3 (50, stageLabel.gameObject.transform.localPosition.y, stageLabel.gameObject.transform.localPosition.z);
            stageSprite.gameObject.SetActive (false);

            // With no NEP fee, the NEP badge is hidden and the TUNE badge moves to x 88 to take
            // its place. With an NEP fee, the TUNE badge stays at x 0 and shows only if playFee is
            // positive. CalculateElixirPrice repeats this layout with the elixir totals.
            if (param.stage != null && param.stage.playFeeNep == 0)
            {
                costAndEntCountNep.SetActive(false);
                costAndEntCountFee.transform.localPosition = new Vector3(88, 0, 0);
                costAndEntCountFee.SetActive(true);
            }
            else if (param.stage != null)
            {
                costAndEntCountNep.SetActive(true);
                if (param.stage.playFee > 0)
                {
                    costAndEntCountFee.transform.localPosition = new Vector3(0, 0, 0);
                    costAndEntCountFee.SetActive(true);
                }
                else
                {
                    costAndEntCountFee.SetActive(false);
                }
            }
            else
            {
                costAndEntCountFee.transform.localPosition = new Vector3(0, 0, 0);
                costAndEntCountFee.SetActive(true);
                costAndEntCountNep.SetActive(true);
            }


            if (param.towerInformation != null)
            {
                towerInformation = param.towerInformation;
                towerTimerObject.SetActive(true);
                // Polls every 0.2 seconds, starting at once.
                InvokeRepeating("UpdateTowerLeftTime", 0f, 0.2f);
            }
        }
    }

    /// <summary>
    /// Rewrites the label only when UpdateLeftSeconds reports a change. At zero, it disables the
    /// tower start button, shows the final time and cancels the repeating invoke so it stops
    /// running.
    /// </summary>
    void UpdateTowerLeftTime()
    {
        // Update elapsed time.
        if (towerInformation.UpdateLeftSeconds())
        {
            towerRemainTimeLabel.text = towerInformation.GetTimeString();
        }

        // Handle time out.
        if (towerInformation.leftSeconds <= 0)
        {
            buttonCombatCostAndEntCount.GetComponent<UIImageButton>().isEnabled = false;
            towerRemainTimeLabel.text = towerInformation.GetTimeString();

            // Stop timer.
            CancelInvoke("UpdateTowerLeftTime");
        }

    }

    /// <summary>
    /// Values outside COMBAT1 to COMBAT5 are ignored without notice, and setting the current type
    /// again still refills the panel.
    /// </summary>
    public DeckType DeckType
    {
        get
        {
            return deckType;
        }
        set
        {
            if (value >= DeckType.COMBAT1 && value <= DeckType.COMBAT5)
            {
                deckType = value;
                if (inventory != null)
                {
                    DeckList.SetDeckType(inventory, value);
                    UpdateDeckStats();
                }
            }
        }
    }

    public List<Monster> Deck
    {
        get
        {
            return this.DeckList.GetDeck();
        }
    }

    /// <summary>
    /// Both panels read the same list, so the cost and stats match the shown cards.
    /// </summary>
    void UpdateDeckStats()
    {
        List<Monster> monsters = Deck;
        DeckList.Update(monsters);
        DeckInfo.Update(monsters);
    }

    /// <summary>
    /// Clamped, so -1 on deck 1 stays on deck 1 and +1 on deck 5 stays on deck 5.
    /// </summary>
    void ChangeDeck(int delta)
    {
        DeckType = (DeckType)Mathf.Clamp((int)deckType + delta, (int)DeckType.COMBAT1, (int)DeckType.COMBAT5);
    }

    void OnLongPressCard(MonsterCard card)
    {
        Monster m = card.Monster;
        if (m != null)
        {
            SceneManager.ShowPanel("MonsterInfoPanel", m);
        }
    }

    /// <summary>
    /// Applies the queued page step and then clears it, so one click pages once.
    /// </summary>
    void Update()
    {
        if (combatDeckDelta != 0)
        {
            ChangeDeck(combatDeckDelta);
            combatDeckDelta = 0;
        }
    }

    /// <summary>
    /// Assigning rather than adding means several clicks within one frame still page only one deck.
    /// </summary>
    void PrevDeck()
    {
        combatDeckDelta = -1;
    }

    void NextDeck()
    {
        combatDeckDelta = 1;
    }

    /// <summary>
    /// Checks run in order: player and stage, NEP if any is due, TUNE for the fee plus elixirs, gem
    /// inventory, monster inventory, then stage availability. Each failure shows a popup and
    /// returns before any money is taken.
    /// </summary>
    void OnClickGo()
    {
        Player player = SessionUtil.FindPlayer();
        if (player == null || param.stage == null)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "DEBUG_MSG_2441");
            return;
        }

        // 닙 체크.
        // 1. 닙이 소비되면, 닙이 있냐?
        if (elixirNepPrice > 0 && !player.HasMoney(MoneyType.NEP, elixirNepPrice))
        {
            SceneManager.PopupChargeMoney(MoneyType.NEP);
            return;
        }
        // 튠 체크.
        // 1. 출전비 있냐?
        if (!player.HasMoney(MoneyType.TUNE, param.stage.playFee + elixirTunePrice))
        {
            SceneManager.PopupChargeMoney(MoneyType.TUNE);
            return;
        }
        
        // 몬스터볼 인벤토리
        if (InventoryData.CheckGemInventoryFull(true, new System.Action(() =>
        {
            SceneManager.GoToScene("gem");
        })))
            return;

        // 몬스터 인벤토리 체크.
		if (InventoryData.CheckMonsterInventoryFull(new System.Action(() => 
            {
                SceneManager.GoToScene("inventory");
            })))
			return;

        if (!param.stage.possibleCombat)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "COULDNT_START_STAGE");
            return;
        }

        // 출전하려는 것으로 간주.
        // 정보 임시 저장
        param.deckType = DeckType;
        param.costNep = elixirNepPrice;
        param.costTune = param.stage.playFee + elixirTunePrice;
        param.configBGM = Constant.Configuration("bgm");
        param.configSFX = Constant.Configuration("sfx");
        param.configVibrate = Constant.Configuration("vibrate");
        param.elixirPower = elixirs[0].Selected;
        param.elixirHp = elixirs[1].Selected;
        param.elixirShield = elixirs[2].Selected;
        param.elixirTime = elixirs[3].Selected;
        SaveStageInformation(player);

        // Registered before SmartAdviceOnLeave, so if an advice is shown, closing it goes on to
        // loading with the same param.
        SceneManager.onCloseSmartAdviceGameObject = new Action<SmartAdvice>(delegate
            {
                SceneManager.GoToScene("loading", param);
            });
        if (elixirNepPrice > 0)
        {
            // TakTakMoney gets negative amounts; a playFee of 300 plus 200 in TUNE elixirs deducts
            // 500 TUNE.
            player.TakTakMoney(MoneyType.NEP, -elixirNepPrice);
            SceneManager.Instance.HeaderPanel.NepPanel.SetValue(player.nep);
        }
        player.TakTakMoney(MoneyType.TUNE, -param.stage.playFee - elixirTunePrice);
        SceneManager.Instance.HeaderPanel.TunePanel.SetValue(player.tune, player.maxTune);
        SceneManager.HeaderPanel.AnimateLastChange(1.0f);
        // True means an advice took over the exit; otherwise clicks are disabled and StartStage
        // loads after a delay.
        if (this.SceneManager.SmartAdviceOnLeave(param))
        {
            return;
        }
        else
        {
            SceneManager.EnableClick(false);
            StartCoroutine(StartStage(param));
        }
    }

    /// <summary>
    /// 일단 이 화면에서 문제가 있는 코드.. Popup을 닫으면 짧은 시간에 가능여부를 체크하여 클릭이 가능하다.
    /// 부분적으로 딜레이를 주어해결
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator StartStage(StageStartParam param)
    {
        // Clicks stay disabled during this two-second wait before loading.
        yield return new WaitForSeconds(2.0f);
        SceneManager.GoToScene("loading", param);
    }

    public StageStartParam GetParam()
    {
        return param;
    }

    /// <summary>
    /// Writes the theme, stage and bait number (0 without bait) as JSON under a key unique to the
    /// player. Any old value is deleted first, and PlayerPrefs.Save writes it out at once.
    /// </summary>
    public void SaveStageInformation(Player player)
    {
        string key = string.Format("stageLastPlayed-{0}", player.playerNum);
        if (PlayerPrefs.HasKey(key))
            PlayerPrefs.DeleteKey(key);
        StageLastPlayed json = new StageLastPlayed();
        json.themeNumber = param.ThemeNum;
        json.stageNumber = param.StageNum;
        json.baitNumber = param.bait == null ? 0 : param.bait.baitNum;

        PlayerPrefs.SetString(key, JsonMapper.ToJson(json));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Shows the skill popup on press, not on release.
    /// </summary>
    void OnPressSkill(Monster monster, bool pressed)
    {
        if (monster != null && pressed)
        {
            SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(monster.combatSkill);
        }
    }

    /// <summary>
    /// The first argument is taken as a StageStartParam; if it is missing or of another type, param
    /// is null.
    /// </summary>
    public override void Show(params object[] param)
    {
        this.param = param.Length < 1 ? null : param[0] as StageStartParam;

        // OpenUI Animation.
        base.Show();
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// In tower mode, the header's back button goes to the theme scene.
    /// </summary>
    public override void Restore(object param)
    {
        if (this.param.dungeonType == StageStartParam.DungeonType.TOWER)
        {
            this.SceneManager.HeaderPanel.BackAction = delegate
            {
                this.SceneManager.GoToScene("theme");
            };
        }
        base.Restore(null);
    }

    /// <summary>
    /// Loads the inventory only when SceneManager has none cached, then runs Init, then binds the
    /// long-press and skill actions.
    /// </summary>
    System.Collections.IEnumerator Initialize()
    {
        inventory = SceneManager.Inventory;
        if (inventory == null)
        {
            yield return StartCoroutine(SceneManager.LoadInventory());
            inventory = SceneManager.Inventory;
        }
    
        Init();

        /* CreateCard에서 MonsterItem에 이벤트 트리거 및 CardComponent에 Event들을 연결한다.
         * 그후 카드 クリア 하려면  PoolCard에 속해있지 않으면 Object를 삭제하는 문제가 있으니,
        * 정수의 기본 UI는 MonsterItem이니, MonsterItem에서 처리하기로 한다.
        * 
        * LongPress시 상세정보 및 스킬 설명의 Action을 바인딩 하려면 이 곳에서 한다!
        */
        // LongPress Action with MonsterItem Action.
        foreach (MonsterItem m in DeckList.Monsters)
        {
            // A long press on a slot goes to that slot's card and shows MonsterInfoPanel only when
            // the card holds a monster. An existing card also gets the handler directly.
            m.LongPressAction = (obj) => { if (obj != null && obj.UI != null && obj.UI.Card != null) { OnLongPressCard(obj.UI.Card); } };
            if(m.UI != null && m.UI.Card != null)
                m.UI.Card.LongPressAction = OnLongPressCard;
            // Opens the skill popup only on press and only when the monster has a combat skill.
            m.PressSkillAction = (arg1, arg2) => { if (arg1.Monster.combatSkill != null && arg2) { SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(arg1.Monster.combatSkill); } };
        }
    }

    /// <summary>
    /// Shows the elixir's localized name and description whether it was turned on or off, then
    /// recomputes the totals.
    /// </summary>
    private void OnClickElixir(int no)
    {
        elixirs[no].Selected = !elixirs[no].Selected;
        elixirName.text = Localization.Localize(elixirs[no].name);
        elixirDesc.text = Localization.Localize(elixirs[no].desc);
        CalculateElixirPrice();
    }

    /// <summary>
    /// With an NEP fee of 10, a 50 NEP elixir, a 200 TUNE elixir and a playFee of 300, the NEP
    /// total is 60 and the TUNE total is 200, so the labels show 500 TUNE and 60 NEP. Money types
    /// other than NEP and TUNE add nothing.
    /// </summary>
    private void CalculateElixirPrice()
    {
        elixirNepPrice = param.stage == null ? 0 : param.stage.playFeeNep;
        elixirTunePrice = 0;
        foreach (Elixir elixir in elixirs)
        {
            if (elixir.Selected)
            {
                switch (elixir.type)
                {
                    case MoneyType.NEP: elixirNepPrice += elixir.price; break;
                    case MoneyType.TUNE: elixirTunePrice += elixir.price; break;
                }
            }
        }
        PlayFeeLabel.text = (param.stage == null) ? "0" : (param.stage.playFee + elixirTunePrice).ToString ("N0");
        PlayFeeLabel2.text = (param.stage == null) ? "0" : (param.stage.playFee + elixirTunePrice).ToString ("N0");
        playFeeNep.text = elixirNepPrice.ToString("N0");
        if (param.dungeonType == StageStartParam.DungeonType.TOWER)
        {
            costAndEntCountFeeLabel.text = (param.stage == null) ? "0" : (param.stage.playFee + elixirTunePrice).ToString ("N0");
            costAndEntCountNepLabel.text = (param.stage == null) ? "0" : elixirNepPrice.ToString("N0");

            if (param.stage != null && elixirNepPrice == 0)
            {
                costAndEntCountNep.SetActive(false);
                costAndEntCountFee.transform.localPosition = new Vector3(88, 0, 0);
                costAndEntCountFee.SetActive(true);
            }
            else if (param.stage != null)
            {
                costAndEntCountNep.SetActive(true);
                if (param.stage.playFee + elixirTunePrice > 0)
                {
                    costAndEntCountFee.transform.localPosition = new Vector3(0, 0, 0);
                    costAndEntCountFee.SetActive(true);
                }
                else
                {
                    costAndEntCountFee.SetActive(false);
                }
            }
            else
            {
                costAndEntCountFee.transform.localPosition = new Vector3(0, 0, 0);
                costAndEntCountNep.SetActive(true);
                costAndEntCountFee.SetActive(true);
            }

            // The tower uses only the combined button; otherwise the NEP button shows whenever any
            // NEP is due.
            buttonCombatNormal.SetActive(false);
            buttonCombatNep.SetActive(false);
        }
        else
        {
            buttonCombatNormal.SetActive(elixirNepPrice <= 0);
            buttonCombatNep.SetActive(elixirNepPrice > 0);
        }
    }

    /// <summary>
    /// The numbered handlers map to elixir indices 0 to 3.
    /// </summary>
    private void OnClickElixir1()
    {
        OnClickElixir(0);
    }

    private void OnClickElixir2()
    {
        OnClickElixir(1);
    }

    private void OnClickElixir3()
    {
        OnClickElixir(2);
    }

    private void OnClickElixir4()
    {
        OnClickElixir(3);
    }

    private void OnClickStatInfo()
    {
        this.SceneManager.Popup("PopupIconInfo").Show (null, null);
    }

    /// <summary>
    /// The JSON shape that SaveStageInformation stores through LitJson.
    /// </summary>
    public class StageLastPlayed
    {
        public int themeNumber;
        public int stageNumber;
        public int baitNumber;
    }

}
