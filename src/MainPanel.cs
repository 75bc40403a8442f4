/*
 * Builds the main lobby screen from the session's Player, the scene's Inventory and an optional
 * Home passed to Show, and routes button presses to other scenes and popups. Show fills the nested
 * PlayerInfoPanel, ButtonGroup, MonsterDeckInfo and LastPlayedThemeInfo. It then picks a tutorial
 * path, banners, notices and Android push registration. The home field shared by these steps is
 * only replaced when Show receives a Home, and later handlers read it. A repeating timer refreshes
 * the tower button, and Update works with OnBackButtonPressed to gate the quit confirmation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Support;
using Zenrilin.Util;
using UnityEngine;

public class MainPanel : PanelBase
{
    /// <summary>
    /// The level constants serve two purposes: ButtonGroup locks the matching buttons below these
    /// levels, and the click handlers show a popup instead of changing scene. The count maxima
    /// become the counter denominators only once the level is reached; below it the denominator is
    /// 0.
    /// </summary>
    private const int ESSENCE_DUNGEON_LEVEL = 7;
    private const int ESSENCE_DUNGEON_COUNT_MAX = 3;

    private const int DAILY_MISSION_LEVEL = 5;
    private const int DAILY_MISSION_COUNT_MAX = 3;

	private const int RAID_LEVEL = 10;

    private const int TOWER_TIER_LIMIT = 5;
    
    public GameObject InventoryPopupMenuPanel;
    public GameObject PlayerPopupMenuPanel;
    public PlayerInfoPanel playerInfoPanel;
    public ButtonGroup buttonGroup;
    public MonsterDeckInfo monsterDeckInfo;
    public LastPlayedThemeInfo lastPlayedThemeInfo;
    public AudioClip themeSound;
    public PostBox postBox;
	public GameObject upgradeButton;
    public UILabel tierLabel;
    /// <summary>
    /// Kept from the last Show call whose first argument was a Home. It stays null when no Home was
    /// ever passed, and every reader checks for that.
    /// </summary>
    private Home home;

    /// <summary>
    /// Cleared while an overlay tutorial plays and set again by its finish event;
    /// OnBackButtonPressed ignores the back key while it is false.
    /// </summary>
    private bool enableExit = true;

    void Awake()
    {
        // Subscribed once in Awake so the mailbox tag follows whether mail is left each time the
        // post box closes.
        postBox.OnClosePostbox += OnClosePostbox;
    }

    #region tower in the sky
    /// <summary>
    /// Called by name through InvokeRepeating from Show, so renaming it silently stops the refresh.
    /// Only when UpdateLeftSeconds reports true is the tower button rebuilt.
    /// </summary>
    private void UpdateTowerLeftTime()
    {
        Player player = SessionUtil.FindPlayer();

        if (home == null || home.hole == null)
        {
            return;
        }

        if (home.hole.UpdateLeftSeconds())
        {
            buttonGroup.InitializeTowerButton(player, home);
        }
    }
    #endregion

    #region abstract impl
    public override void Show(params object[] param)
    {
        base.Show(param);

        // Removes any RewardPanel left over from the previous scene before the lobby draws.
        SceneManager.DestroyPanel("RewardPanel");

        if (param.Length > 0 && param[0] is Home)
        {
            home = param[0] as Home;
        }

        // When the player or inventory is missing, the panel returns to login without drawing
        // anything. After this block, player is therefore non-null.
        Player player = SessionUtil.FindPlayer();
        if (player != null && SceneManager.Inventory != null)
        {
            buttonGroup.Initialize(player, SceneManager.Inventory, home);
            playerInfoPanel.Initialize(player);

            monsterDeckInfo.Initialize(SceneManager.Inventory, player);
            // Deck card long presses open the monster info panel through OnLongPressCard.
            monsterDeckInfo.onPressMonsterCard = OnLongPressCard;

            lastPlayedThemeInfo.Initialize(home);

            if (player.level >= 50 && player.reviveCount < 5 && home != null && home.reviveEnable)
            {
                buttonGroup.reincarnation.SetActive(true);
            }
            else
            {
                buttonGroup.reincarnation.SetActive(false);
            }
            buttonGroup.reincarnation.SetActive(false);

            // Starts after one second and repeats every 0.2 seconds, so the tower countdown label
            // updates smoothly. It is only scheduled when the hole is open.
            if (home != null && home.hole != null && home.hole.open)
            {
                InvokeRepeating("UpdateTowerLeftTime", 1.0f, 0.2f);
            }
        }
        else
        {
            SceneManager.GoToScene("login");
            return;
        }

		if (player != null) {
			// Shows the tier number followed by the localized step word.
			tierLabel.text = string.Format("{0}{1}", player.tier, Localization.Localize("TIER_STEP"));
			upgradeButton.SetActive (player.tierUpEnable);
		}

        // A player who still needs the tutorial goes straight into the in-game tutorial stage with
        // the saved sound and vibration settings, and none of the rest of Show runs. Any other
        // unfinished status overlays the main-screen tutorial prefab instead.
        if (player.tutorialStatus == TutorialStatus.COMPLETE)
        {
            // do nothing
        }
        else if (player.tutorialStatus == TutorialStatus.NEED_DOING)
        {
			StageStartParam stageParam = new StageStartParam();
			stageParam.configBGM = Constant.Configuration ("bgm");
			stageParam.configSFX = Constant.Configuration ("sfx");
			stageParam.configVibrate = Constant.Configuration ("vibrate");
			stageParam.tutorial = true;
			SceneManager.GoToScene ("ingame", stageParam);
			return;
        }
        else
        {
            AssetBundle assetBundle = AssetBundleManager.getAssetBundle("tutorial", true);
            if (assetBundle != null)
            {
                GameObject prefab = assetBundle.Load("Tutorial_01_Main", typeof(GameObject)) as GameObject;
                if (prefab != null)
                {
                    // The prefab is added under this panel's parent, so it sits beside the panel
                    // rather than inside it.
                    GameObject instance = NGUITools.AddChild(gameObject.transform.parent.gameObject, prefab);

                    Tutorial tutorial = instance.GetComponent<Tutorial>();
                    // Back-key exit stays blocked until the tutorial raises OnFinishTutorial. If
                    // the bundle or prefab cannot be loaded, none of this runs and exit stays
                    // enabled.
                    enableExit = false;

                    tutorial.OnFinishTutorial += (sender, e) => { enableExit = true; };

                    tutorial.Play();
                    
                }
            }
        }

        // Registered before SmartAdviceOnEnter so an advice shown now can report back through
        // OnCloseSmartAdviceGameObject.
        SceneManager.onCloseSmartAdviceGameObject = OnCloseSmartAdviceGameObject;
        
        // Tier-up and reincarnation banners only appear when no smart advice was shown on
        // entering.
        if (SceneManager.SmartAdviceOnEnter() == false)
        {
            if (home != null && home.tierUpComplete)
            {
                SceneManager.Popup<BannerText>("BannerText").ShowBanner(Localization.Localize("MAIN_TIERUP_COMPLETE"));
            }
            
            if (home != null && home.reincarnation)
            {
                // The text key ends with the revive count; for example, a count of 2 looks up
                // REINCARNATION_END2.
                SceneManager.Popup<BannerText>("BannerText").ShowBanner(Localization.Localize("REINCARNATION_END" + player.reviveCount.ToString()));
            }
        }
        
        // notice
        if ( home != null && home.notices != null && home.notices.Count > 0)
        {
            // While notices are pending, the notice panel takes over, and both the Android push
            // setup and the on-time reward popup are skipped for this Show.
            SceneManager.ShowPanel("NoticePanel", home.notices);
        }
        else
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Debug.Log("*** start android init");
                StartCoroutine(InitAndroidDevice());

            }
            
            SceneManager.DestroyPanel("NoticePanel");

            if (home != null && home.onTimeEventReward)
            {
                // The flag is cleared before the popup opens, so the reward message appears once
                // per flag even if Show runs again.
                home.onTimeEventReward = false;
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ONTIME_EVENT_POPUP", null, null);
            }
        }
        
        // Runs last, after the tutorial prefab and panels are in place, to release assets the
        // previous scene no longer references.
        Resources.UnloadUnusedAssets();
    }
    #endregion

    private IEnumerator InitAndroidDevice()
    {

		// Waits one frame before touching the IAP object.
		yield return null;
		Debug.Log(SceneManager.iapObject);
		Debug.Log(SceneManager.iapObject);
		// If a GCM key is already known, it is registered with the server at once. Otherwise a
		// callback is attached and a new registration is requested, and the key arrives later
		// through onRegisteredGCM.
		if (Application.platform == RuntimePlatform.Android && SceneManager.iapObject != null)
		{
			// 이미 GCM 키를 얻었다면
			string key = SceneManager.iapObject.GetGCMKey();
			if (!string.IsNullOrEmpty(key))
			{
				onRegisteredGCM(key);
			}
			else
			{
				SceneManager.iapObject.onRegisteredGCM = onRegisteredGCM;
				SceneManager.iapObject.RegistGCM();
			}
		}
    }

	private void onRegisteredGCM(string key)
	{
		// Empty or null keys are dropped, so the server only receives real registration ids.
		if (!string.IsNullOrEmpty(key))
		{
			StartCoroutine(RegistGCMKey(key));
		}
	}

    private IEnumerator RegistGCMKey(string key)
    {
        // Pairs the device's unique identifier (di) with the push key (dt) for the server call.
        GCMRequestData data = new GCMRequestData
        {
            di = SystemInfo.deviceUniqueIdentifier,
            dt = key
        };

        // Waits on the request coroutine so this coroutine finishes only after the send completes.
        // No success or failure handlers are passed.
        yield return StartCoroutine(ApiRequestFactory.RegistGCMKey(data).Send(null, null));
    }

    private void OnCloseSmartAdviceGameObject(SmartAdvice a)
    {
        Player player = SessionUtil.FindPlayer();
        if (player == null)
        {
            return;
        }

        // Only string parameters are acted on, and "extendSlot" is the only recognised value;
        // other advice closes with no effect.
        if (a.parameterObject != null && a.parameterObject is string)
        {
            string found = a.parameterObject as string;

            switch (found)
            {
                case "extendSlot":
                    // With fewer than 50 NEP, the charge popup opens, and its completion calls
                    // this same handler again with the same advice. If the charge succeeded, the
                    // next pass reaches the extension.
                    if (!player.HasMoney(MoneyType.NEP, 50))
                    {
                        SceneManager.PopupChargeMoney(MoneyType.NEP, () =>
                            {
                                OnCloseSmartAdviceGameObject(a);
                            });
                        break;
                    }

                    SceneManager.InventoryData.ExtendInventory(onExtendInventory);
                    break;
           }
        }
    }

    /// <summary>
    /// The result flag is not read; the button group is simply rebuilt so the inventory counters
    /// show the new slot count.
    /// </summary>
    private void onExtendInventory(bool r)
    {
        Player player = SessionUtil.FindPlayer();
        if (player != null && SceneManager.Inventory != null)
        {
            buttonGroup.Initialize(player, SceneManager.Inventory, home);
        }
    }

    private void OnLongPressCard(Monster monster)
    {
        if (monster == null)
        {
            return;
        }

        SceneManager.ShowPanel("MonsterInfoPanel", monster);
    }

    private void OnClickSideButton()
    {
        playerInfoPanel.Toggle();
    }

    private void OnClickHelp()
    {
        SceneManager.Popup("PopupCardInfo").Show();
    }

    private void onClickCafe()
    {
        Player player = SessionUtil.FindPlayer();
        if (player == null || Constant.naverPlayer == null)
        {
            return;
        }

        // The signature string joins channel, accounts, game, server, the lowercased nickname, the
        // millisecond timestamp and the key in that exact order. The server must rebuild the same
        // string, so this order and the lowercasing must not change.
        string channel = "ifeng";
        string accounts = Constant.naverPlayer.memberNo.ToLower();
        string game = "th";
        string server = "0";
        // The URL-escaped nickname is only used as the role query value. The signature at the next
        // step hashes the unescaped lowercase nickname.
        string role = WWW.EscapeURL(SessionUtil.FindNick().ToLower(), Encoding.UTF8);
        // Taken from local DateTime.Now and converted to a Java-style timestamp, so it also goes
        // into the signed string.
        string time = FunctionUtil.DateTimeToJavaTimeStamp(DateTime.Now).ToString();
        string key = "CAFE_SIGN_KEY_PLACEHOLDER";

        string s = channel + accounts + game + server + SessionUtil.FindNick().ToLower() + time + key;
        string sign = FunctionUtil.GetMD5String(s);
        // Query keys are appended straight after the localized CAFE_URL, so that text must already
        // end with the query separator.
        string url = Localization.Localize("CAFE_URL") + "channel=" + channel + "&accounts=" + accounts + "&game=" + game + "&server=" + server + "&role=" + role + "&time=" + time + "&sign=" + sign;

        Application.OpenURL(url);
    }

    private void OnClickTower()
    {
        SceneManager.GoToScene("theme", "tower");
    }

    private void MoveYard()
    {
        if (SceneManager != null)
        {
            SceneManager.GoToScene("yard");
        }
    }

    /// <summary>
    /// Holds the nickname, level, XP bar and revive star, plus a layer that slides folded or
    /// unfolded. The fold state is saved in PlayerPrefs under MainLayerFolding.
    /// </summary>
    [Serializable]
    public class PlayerInfoPanel
    {
        public UILabel id, level, percent;
        public UISlider xp;
        public UILabel tier;
        public UISprite star;

        public GameObject layer;
        public TweenRotation360 buttonTweener;

        private TweenPosition foldTweener, unfoldTweener;
        private bool isFolding;

        public void Initialize(Player player)
        {
            if (player == null)
            {
                return;
            }

            id.text = player.nickname;
            // Puts a color tag before the level number: red from level 50 up, otherwise another
            // color. For example, level 52 gives "Lv [ff0000]52".
            level.text = string.Format("Lv [{1}]{0}", player.level, player.level >= 50 ?  "ff0000" : "beeb35");

            // Revive counts 1 through 5 select the sprite icon_card_s_star_1 to _5. A count of 0,
            // or 6 and above, hides the star.
            if (player.reviveCount > 0 && player.reviveCount < 6)
            {
                star.spriteName = "icon_card_s_star_" + player.reviveCount.ToString();
                star.gameObject.SetActive(true); 
            }
            else
            {
                star.gameObject.SetActive(false);
            }

            // XP progress is a percentage from 0 to 100; the slider gets it divided by 100, so 40
            // becomes 0.4.
            percent.text = player.ReachMaxLevel() ? "MAX" : string.Format("{0}%", player.levelupProgressRate);
            xp.sliderValue = player.levelupProgressRate / 100.0f;

			// Among the layer's TweenPosition components, tween group 2 becomes the fold animation
			// and group 1 the unfold animation. If either is missing, the matching Fold call only
			// saves the preference.
			foreach (TweenPosition tpos in layer.GetComponents<TweenPosition>()) 
			{
				if (tpos.tweenGroup == 2)
				{
					foldTweener = tpos;
					continue;
				}
				if (tpos.tweenGroup == 1) 
				{
					unfoldTweener = tpos;
				}
			}

            isFolding = PlayerPrefs.GetInt("MainLayerFolding", 0) == 1;

            if (player.tutorialStatus != TutorialStatus.COMPLETE)
            {
                // 튜토리얼 중이라면 강제로 닫음.
                isFolding = true;
            }

            // Only the unfolded state is animated here; a folded state leaves the layer as it is.
            // The forced tutorial fold is not written to PlayerPrefs, because Fold is not called
            // for it.
            if (!isFolding)
            {
                Fold(isFolding);
            }
        }

        public void Toggle()
        {
            isFolding = !isFolding;
            Fold(isFolding);
        }

        /// <summary>
        /// Saves the new state before animating, so the choice is kept even when the needed tweener
        /// is missing. The button rotation plays forward for fold and in reverse for unfold.
        /// </summary>
        public void Fold(bool folding)
        {
            PlayerPrefs.SetInt("MainLayerFolding", folding ? 1 : 0);
            PlayerPrefs.Save();

            if (folding && foldTweener != null)
            {
                foldTweener.Reset();
                foldTweener.Play(true);

                buttonTweener.Play(true);
            }
            else if (!folding && unfoldTweener != null)
            {
                unfoldTweener.Reset();
                unfoldTweener.Play(true);

                buttonTweener.Play(false);
            }
        }
    }

    /// <summary>
    /// Sets lock, counter, new, special and event marks on the lobby buttons from Player, Inventory
    /// and Home. It is rebuilt on Show, after inventory extension and, for the tower only, from the
    /// timer.
    /// </summary>
    [Serializable]
    public class ButtonGroup
    {
        public MainButton infoButton;
        public MainButton dailyMission, upgrade, essenceDungeon, achievement, yard, theme, monsters, grow, shop, gacha, notice, mailbox, raid, towerInTheSky;
        public MainButton monsterBook, inv, gem;
        public GameObject reincarnation;

        public void Initialize(Player player, Inventory inventory, Home home)
        {
            dailyMission.SetLock(player.level < DAILY_MISSION_LEVEL);

            upgrade.gameObject.SetActive(false);
            essenceDungeon.SetLock(player.level < ESSENCE_DUNGEON_LEVEL);

			raid.SetLock(player.level < RAID_LEVEL);

            // Read before MonsterDeckInfo.Initialize in Show clears newCollected on deck monsters.
            // The inventory and monsters buttons therefore still show a new tag for monsters just
            // placed in the deck.
            bool newCollected = inventory.monsters.Find(m => m.newCollected) != null ;

            monsters.SetCounter(inventory.monsters.Count, player.inventorySlot);
            monsters.NewTag(newCollected || (home != null && home.newCollectionMonster));

            inv.NewTag(newCollected);
            inv.SetCounter(inventory.monsters.Count, player.inventorySlot);

            // Counts only gems not currently in use, against a fixed display maximum of 99.
            gem.SetCounter(inventory.playerGems.FindAll(g => !g.IsUsing).Count, 99);

            monsterBook.NewTag(home != null && home.newCollectionMonster);

            if (home != null)
            {
                // The remaining daily missions are shown out of 3 once the player reaches level 5,
                // and out of 0 before that.
                dailyMission.SetCounter(home.remainDailyMissionCount, player.level >= DAILY_MISSION_LEVEL ?  DAILY_MISSION_COUNT_MAX : 0);
                dailyMission.SetSpecialTag(home.emergencyDailyMission);

                yard.NewTag(home.yardFull);

                shop.SetEvent(home.shopEvent);
                gacha.SetEvent(home.gatcharEvent);

                mailbox.NewTag(home.newArrivalMail);

                achievement.SetSpecialTag(home.approchAchievement);
                
                // 에센스 던전 카운트 표시, 최대치가 3
                essenceDungeon.SetCounter(home.essenceDungeonPlayCount, player.level >= ESSENCE_DUNGEON_LEVEL ? ESSENCE_DUNGEON_COUNT_MAX : 0);

				notice.NewTag(home.newNotice);
                infoButton.NewTag(home.newNotice);
            }

            InitializeTowerButton(player, home);

			// Daily-event marks only apply while the event is in its time window. Grow and
			// monsters share the GROW event, yard lights for any of three yard events, and theme
			// lights for combat XP or event stage.
			if (Constant.dailyEvent != null && Constant.dailyEvent.isInTime) 
			{
				grow.SetEvent(Constant.dailyEvent.eventType == DailyEventType.GROW);
				monsters.SetEvent(Constant.dailyEvent.eventType == DailyEventType.GROW);

				yard.SetEvent(Constant.dailyEvent.eventType == DailyEventType.ESSENCE_YARD 
				              || Constant.dailyEvent.eventType == DailyEventType.GATCHAR_POINT_YARD
				              || Constant.dailyEvent.eventType == DailyEventType.TUNE_YARD);

				theme.SetEvent(Constant.dailyEvent.eventType == DailyEventType.COMBAT_XP
				               || Constant.dailyEvent.eventType == DailyEventType.EVENT_STAGE);

			}
      }

        public void InitializeTowerButton(Player player, Home home)
        {
            // The tower button is shown only when time is left, the player's tier is at least 5
            // and the hole is open. A hole with time left that fails the tier check is still
            // hidden, though its counter label is set.
            if (player != null && home != null && home.hole != null && home.hole.leftSeconds > 0)
            {
                towerInTheSky.gameObject.SetActive(player.tier >= TOWER_TIER_LIMIT && home.hole.open);
                towerInTheSky.SetCounter(home.hole.GetTimeString());

                return;
            }

            towerInTheSky.gameObject.SetActive(false);
        }
	}
    
    /// <summary>
    /// Shows the last-used combat deck: one card per slot plus the summed cost, HP, attack and
    /// critical stats.
    /// </summary>
    [Serializable]
    public class MonsterDeckInfo
    {
        public UILabel deckNumber;
        public UILabel costCounter;

        public UILabel hp, attack, critFactor, critRate;

        public MonsterItem[] monsters;

        public GameObject CardPrefab;

        public Action<Monster> onPressMonsterCard;

        private DeckType deckType;

        public void Initialize(Inventory inventory, Player player)
        {
            int deckNumber = player.lastUseCombatDeckNum;
            // Deck numbers below 1 load deck 1.
            deckType = (DeckType)(player.lastUseCombatDeckNum < 1 ? 1 : player.lastUseCombatDeckNum); 
            
            // Must run before Deck is assigned, because the setter reads each slot's Card and
            // would fail on slots without one.
            CreateCard();
            
            // Assigning through the private setter fills the slots, and the getter in the loop
            // below rebuilds the list from those slots. Monsters whose slot number matches no slot
            // are left out of the totals.
            Deck = inventory.GetDeck(deckType);

            // Totals start from the player's base HP and attack and add each deck monster; cost
            // and crit values start at zero.
            int hp = player.baseHp;
            int attack = player.baseAttackPower;
            int cost = 0;

            double critFactor = 0;
            double critRate = 0;
            
            Deck.ForEach(m =>
                {
                    cost += m.deckCost;

                    hp += m.monsterStat.hp;
                    attack += m.monsterStat.attackPower;

                    critFactor += m.monsterStat.criticalAttackFactor;
                    critRate += m.monsterStat.criticalAttackRate;
                });

            this.deckNumber.text = deckNumber.ToString();
            costCounter.text = string.Format("{0}[cccccc]/{1}", cost, player.maxDeckCost);

            this.hp.text = hp.ToString("N0");
            this.attack.text = attack.ToString("N0");

            this.critFactor.text = critFactor.ToString("N2");
            // Critical rates are summed as fractions and shown as percentages, so 0.05 and 0.10
            // give "15%". The critical factor is shown with two decimals.
            this.critRate.text = string.Format("{0:N0}%", critRate * 100);
        }

        public List<Monster> Deck
        {
            get
            {
                List<Monster> deck = new List<Monster>();

                foreach (MonsterItem e in monsters)
                {
                    if (e.Monster != null)
                    {
                        deck.Add(e.Monster);
                    }
                }

                return deck;
            }

            private set
            {
                foreach (MonsterItem e in monsters)
                {
                    MonsterItem item = e;

                    // A monster belongs in a slot when its slot number for the current deck type
                    // equals the slot's number. A slot without a match is cleared and its card
                    // hidden.
                    Monster deckMonster = value.Find(m => m.GetSlotNumber(deckType) == item.slotNumber);
                    if (deckMonster != null)
                    {
                        // Placing a monster in a visible deck slot counts as seeing it, which
                        // removes its new flag.
                        deckMonster.newCollected = false;
                    }
                    
                    item.Monster = deckMonster;
                    item.UI.Card.gameObject.SetActive(deckMonster != null);

                    item.UI.Card.LongPressAction = i =>
                    {
                        if (onPressMonsterCard != null)
                        {
                            onPressMonsterCard(i.Monster);
                        }
                    };

                    item.LongPressAction = (i) =>
                    {
                        if (onPressMonsterCard != null)
                        {
                            onPressMonsterCard(i.Monster);
                        }
                    };
                    
                    // Clicking any slot, filled or empty, opens the deck scene.
                    item.ClickAction = (obj) =>
                    {
                        global::SceneManager.Instance.GoToScene("deck");
                    };
                }
            }
        }

        private void CreateCard()
        {
            foreach (MonsterItem container in monsters)
            {
                // Cards are created once per slot and reused on later Initialize calls, so
                // repeated Show calls do not stack cards.
                if (container.UI.Card == null)
                {
                    container.UI.Card = NGUITools.AddChild(container.transform.FindChild("Card").gameObject, CardPrefab).GetComponent<MonsterCard>();
                    container.UI.Card.EnableSkillIcon = true;
                    container.AttachCardAction();
                    container.UI.Card.LongPressAction = item =>
                        {
                            if (onPressMonsterCard != null)
                            {
                                onPressMonsterCard(item.Monster);
                            }
                        };
                }
            }
        }
    }

    [Serializable]
    public class LastPlayedThemeInfo
    {
        public UISprite themeSprite;
        public UILabel themeName;

        public void Initialize(Home home)
        {
            if (home != null && home.playableTheme != null)
            {
                themeSprite.spriteName = SpriteName.Theme(home.playableTheme);
                // Theme and stage numbers are clamped to 1..99 for the label; for example, theme 0
                // and stage 120 show "1-99". With no playable theme the label falls back to "1-1".
                themeName.text = string.Format("{0}-{1}", Mathf.Clamp(home.playableTheme.themeNum, 1, 99), Mathf.Clamp((int)home.stageNum, 1, 99));
            }
            else
            {
                themeName.text = "1-1";
            }
        }
    }

    void MoveTheme()
    {
        if (themeSound != null)
        {
            MusicManager.PlaySoundOneShot(themeSound);
        }
        
        if (SceneManager != null)
        {
            SceneManager.GoToScene("theme");
        }
    }

    void MoveShop()
    {
         SceneManager.GoToScene("shop");
    }

    void MoveGacha()
    {
        SceneManager.GoToScene("gacha");
    }

    /// <summary>
    /// Closes the other popup menu first, so at most one of the two is open, then toggles this one.
    /// </summary>
    void OpenInventoryPopupMenu()
    {
        ClosePlayerPopupMenu();
        NGUITools.SetActive(InventoryPopupMenuPanel, !NGUITools.GetActive(InventoryPopupMenuPanel));
    }

    private void CloseInventoryPopupMenu()
    {
        InventoryPopupMenuPanel.SetActive(false);
    }

    private void MoveInventory()
    {
        SceneManager.GoToScene("inventory");
    }

    void MoveMonsterBook()
    {
        SceneManager.GoToScene("monsterBook");
    }

    void OnClickPlayerButton()
    {
        CloseInventoryPopupMenu();
        NGUITools.SetActive(PlayerPopupMenuPanel, !NGUITools.GetActive(PlayerPopupMenuPanel));
    }

    private void ClosePlayerPopupMenu()
    {
        NGUITools.SetActive(PlayerPopupMenuPanel, false);
    }

    void OnClickUpgrade()
    {
        SceneManager.GoToScene("myinfo");
    }

    void MoveMyInfo()
    {
        SceneManager.GoToScene("myinfo");
    }

    void MoveGrow()
    {
        SceneManager.GoToScene("grow");
    }

    void MoveUpgrade()
    {
        SceneManager.GoToScene("upgrade");
    }

    void MoveMix()
    {
        SceneManager.GoToScene("mix");
    }
    
    void MoveConfig()
    {
        SceneManager.GoToScene("setup");
    }

    void MoveNotice()
    {
        SceneManager.GoToScene("notice");
    }

    void OnClickPostBox()
    {
        postBox.Show();
    }

    void MoveAchievement()
    {
        SceneManager.GoToScene("achievement");
    }

    void MoveDeck()
    {
        SceneManager.GoToScene("deck");
    }

    /// <summary>
    /// The leftMail flag is stored on home and drives the mailbox tag. With no home both are
    /// skipped.
    /// </summary>
    void OnClosePostbox(bool leftMail)
    {
        if (home != null)
        {
            home.newArrivalMail = leftMail;
            buttonGroup.mailbox.NewTag(leftMail);
        }
    }

	#region stage

    void MoveStage()
    {
        if (home != null && home.playableTheme != null)
        {
            // A theme whose cut scene has not been shown goes to the cut scene first. Otherwise
            // the stage scene opens directly with a CombatResult marked as a restage of the stored
            // theme and stage.
            if (!home.playableTheme.displayCutScene)
            {
                SceneManager.GoToScene("cutScene1", home.playableTheme);
            }
            else
            {
                CombatResult param = new CombatResult();
                param.reStage = true;
                param.themeNum = home.playableTheme.themeNum;
                param.stageNum = home.stageNum;

                SceneManager.GoToScene("stage", new object[] { home.playableTheme, param });
            }
            
            return;
        }
        else
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MAIN_NO_STAGE");
        }
    }
#endregion

    /// <summary>
    /// Returning to this panel from another one repeats the Android push registration, just as Show
    /// does.
    /// </summary>
    public override void Restore(object param)
    {
        base.Restore(param);
        
        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("*** start android init");
            StartCoroutine(InitAndroidDevice());

        }
    }

    void OnClickDailyMission()
    {
        Player player = SessionUtil.FindPlayer();
        if (player != null)
        {
            if (player.level < DAILY_MISSION_LEVEL)
            {
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MAIN_DAILYMISSION_B1");
                return;
            }

            SceneManager.GoToScene("dailyMission");
        }
    }

    void OnClickEssenceDungeon()
    {
        Player player = SessionUtil.FindPlayer();
        if (player != null)
        {
            if (player.level < ESSENCE_DUNGEON_LEVEL)
            {
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MAIN_ESSENCE_DUNGEON_B1");
                return;
            }

            SceneManager.GoToScene("essenceDungeon");
        }
    }

    void OnClickRaid()
    {
        Player player = SessionUtil.FindPlayer();
        if(player != null)
		{
			if(player.level < RAID_LEVEL)
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "RAID_UNDER_CONSTRUCTION");
				return;
			}

			SceneManager.GoToScene("raid");

		}


    }

    void MoveGemEquip()
    {
        SceneManager.GoToScene("gem", GemPanel.GemPanelDisplayMode.EQUIP);
    }
    
    void MoveGemInventory()
    {
        SceneManager.GoToScene("gem");
    }

    void OnClickFriend()
    {
        SceneManager.GoToScene("friend");
    }
    
    void OnClickReincarnation()
    {
        SceneManager.Popup<ReincarnationPopup>("ReincarnationPopup").Show(home);
    }

    public override void OnBackButtonPressed()
    {
        // The back key does nothing while an overlay tutorial is running.
        if (enableExit == false)
        {
            return;
        }

        // Open popup menus are closed one per press, the inventory menu first and then the player
        // menu, before any quit prompt.
        if (InventoryPopupMenuPanel.activeSelf)
        {
            InventoryPopupMenuPanel.gameObject.SetActive(false);
            return;
        }

        if (PlayerPopupMenuPanel.activeSelf)
        {
            PlayerPopupMenuPanel.gameObject.SetActive(false);
            return;
        }

        // Records the press time so Update can decay the counter one second later.
        fTick = Time.time;

        // The counter starts at 0 or higher, so any press that gets this far opens the quit
        // confirmation and resets the counter. Cancelling resets it as well.
        if (++iCountBackPress >= 1)
        {
            iCountBackPress = 0;
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "APPLICATION_QUIT_CONFIRM", () =>
            {
                Application.Quit();
                SceneManager.GoToScene("login");
            }, () =>
            {
                iCountBackPress = 0;
            });
        }
    }


    /// <summary>
    /// While the back-press counter is above zero, it drops by one for each full second since the
    /// last press or decay, and never goes below zero.
    /// </summary>
    void Update()
    {
        if (iCountBackPress > 0)
        {
            if (Time.time - fTick >= 1.0)
            {
                fTick = Time.time;
                iCountBackPress = Mathf.Max(iCountBackPress -= 1, 0);
            }
        }
    }

    private int iCountBackPress = 0;
    private float fTick = 0.0f;
}
