/*
 * Shows the pre-stage screen for one stage and hands the player's choices on to deck selection.
 * Show reads a Stage, an optional hard-mode flag and an optional reload flag, then feeds the stage
 * to four nested sub-panels: the monster-collect goal, the win-count goal with its map pieces, the
 * bait picker and the list of monsters that appear in the stage. With reload set, the stage is
 * fetched again from the server and Show runs a second time through InitStageList. The bait choice
 * lives in PanelBait and is read back by OnClickReady through SelectedBait. Inventory sync
 * messages update bait amounts through OnPurchaseBait.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model;

using LitJson;

[AddComponentMenu("Zenrilin/Panel/StageReadyPanel")]
public class StageReadyPanel : PanelBase {
    // 타겟몬스터 처치 모드
    [System.Serializable]
    public class PanelTargetMonsterClear {
        public GameObject Panel;
        public GameObject MonsterCardPanel;
        public GameObject MonsterCardPrefab;
        public UILabel monsterNameLabel;
        MonsterCard card;

        public void Show( Stage stage ) {
            // The panel is hidden for any other qualify type, but the name label is still written
            // whenever qualifyMonster is set.
            Panel.SetActive( stage.stageQualifyType == StageQualifyType.MONSTER_COLLECT );

			if( stage.qualifyMonster != null ) { 
				monsterNameLabel.text = stage.qualifyMonster.monsterName;
			}
		}

	}

	// 보스 클리어 모드
    [System.Serializable]
    public class PanelWinCountClear {
        public GameObject Panel;
        public UILabel WinCountLabel;
        public UILabel RequiredWinCountLabel;
		Stage stage;
		
        /// <summary>
        /// The stage is stored first because SetMapPeice reads its required and cleared counts from
        /// it.
        /// </summary>
        public void Show( Stage stage ) {
			this.stage = stage;
			Panel.SetActive( stage.stageQualifyType == StageQualifyType.WIN_COUNT );
			
			if (stage.stageQualifyType == StageQualifyType.WIN_COUNT) {
				SetMapPeice();
			}
			
			if( Panel.activeSelf ) {
				RequiredWinCountLabel.text = "/" + stage.qualifyWinCount.ToString();
				// The shown count is capped at the requirement, so a stage cleared 7 times with
				// qualifyWinCount 5 reads 5 over /5.
				WinCountLabel.text = Mathf.Min(stage.clearedCount, stage.qualifyWinCount).ToString();
			}
		}
		
        
        /// <summary>
        /// Expects a child 'mapImage' that holds one layout per required count, named map{N}; for
        /// qualifyWinCount 3 it looks for 'mapImage/map3'. Throws a UnityException when either
        /// object is missing.
        /// </summary>
        void SetMapPeice() {
			// for map
			string rootName = "mapImage";
			string activeMapName = string.Format("mapImage/map{0}", stage.qualifyWinCount);
			Transform root = Panel.transform.FindChild(rootName);
			Transform activeObject = Panel.transform.FindChild(activeMapName);
			
			if (activeObject == null || root == null) {
				throw new UnityException("no map image");
			}
			
	        // Only the layout that matches the required count stays active; every sibling under
	        // mapImage is hidden.
	        for (int index = 0; index < root.childCount; ++index) {
	        	if (root.GetChild(index) != activeObject) {
	        		root.GetChild(index).gameObject.SetActive(false);
	        	} else {
	        		root.GetChild(index).gameObject.SetActive(true);
	        	}
	        }
			
			// Each child of the active layout is one map piece, and pieces whose index is below
			// clearedCount are lit; with clearedCount 2, pieces 0 and 1 are white and the rest
			// gray. Each piece needs at least one UISprite below it, inactive ones included, or
			// the [0] index throws.
			for (int index = 0; index < activeObject.childCount; ++index) {
	        	Transform mapPeices = activeObject.GetChild(index);
	        	UISprite mapSprite = mapPeices.GetComponentsInChildren<UISprite>(true)[0];
	        	
	        	if (index< stage.clearedCount) {
	        		mapSprite.color = Color.white;
	        	} else {
	        		mapSprite.color = Color.gray;
	        	}
	        }
        }
	}

	// 낚시미끼 선택
    [System.Serializable]
    public class PanelBait : ListView<BaitCard, BaitProduct> {
        public UILabel baitNameLabel;
        public UILabel baitDescLabel;
		
		

        /// <summary>
        /// Card currently chosen; it also remembers the card whose purchase popup is open when that
        /// bait has run out.
        /// </summary>
        private BaitCard selectedBaitCard;

        private Stage stage;

        /// <summary>
        /// Resets the selection and rebuilds the cards from the stage's bait products; with no
        /// stage or no products the list is left as it was. The click handler is set after the list
        /// is built.
        /// </summary>
        public void Show( Stage stage ) {
            this.stage = stage;
            selectedBaitCard = null;

            if( stage != null && stage.baitProducts != null ) {
                InitList( stage.baitProducts );
            }

            // click action
            OnClickItem = OnClickBait;
        }
        
		/// <summary>
		/// Reselects the bait used the last time this stage was played. The entry is JSON stored
		/// under a per-player PlayerPrefs key, and it is applied only when its theme and stage
		/// numbers match the current stage and that bait still has a positive amount. Show must run
		/// first, because this reads this.stage and the cards it built. Any exception while reading
		/// or applying the entry deletes the key, so the same data is not read again on the next
		/// open.
		/// </summary>
		public void Initialize() {
			Player player = SessionUtil.FindPlayer();
			
			if (player != null) {
				
				string stageLastPlayedInfo = string.Format("stageLastPlayed-{0}", player.playerNum);
				
				if( PlayerPrefs.HasKey( stageLastPlayedInfo ) ) {
					try {
						CombatDeckSelectPanel.StageLastPlayed stageLastPlayed = JsonMapper.ToObject< CombatDeckSelectPanel.StageLastPlayed >( PlayerPrefs.GetString( stageLastPlayedInfo ) );
						if( stageLastPlayed != null && ( this.stage.themeNum == stageLastPlayed.themeNumber && this.stage.stageNum == stageLastPlayed.stageNumber ) ) {
							foreach( BaitCard card in this.Items ) {
								if( card.BaitProduct != null && card.BaitProduct.baitNum == stageLastPlayed.baitNumber && card.BaitProduct.amount > 0 ) {
									// Goes through the normal click path, so the card is selected
									// and the name and description labels are filled.
									OnClickBait( card );
									break;
								}
							}
						}
					} catch {
						PlayerPrefs.DeleteKey( stageLastPlayedInfo );
						PlayerPrefs.Save();
					}
				}
			}
		}
		
        /// <summary>
        /// Selection is exclusive: any other selected card is cleared first. A card with stock
        /// toggles its own selection, so clicking a selected card deselects it. A card with zero
        /// amount opens the purchase popup for its first product instead, and OnPurchaseBait runs
        /// when the purchase completes.
        /// </summary>
        void OnClickBait( BaitCard card ) {
            BaitProduct bait = card.BaitProduct;

            foreach( BaitCard iter in this.Items ) {
                if( iter != card && iter.Selected ) {
                    OnChangeSelectBait( iter, false );
                }
            }

            if( bait.amount > 0 ) {
                OnChangeSelectBait( card, !card.Selected );
            }
            else {
                selectedBaitCard = card;

                PopupBuyBait popup = SceneManager.Instance.Popup< PopupBuyBait >( "BuyBaitPopup" );
                popup.onPurchaseBait = OnPurchaseBait;
                popup.ShowPopup( selectedBaitCard.BaitProduct, selectedBaitCard.BaitProduct.products[ 0 ] );
            }
        }

        /// <summary>
        /// Keeps the card text, selectedBaitCard and the two labels in step; deselecting clears all
        /// of them.
        /// </summary>
        void OnChangeSelectBait( BaitCard card, bool selected ) {
            card.Selected = selected;
            if( selected ) {
                card.Text = Localization.Localize( "STAGE_BAIT_SELECTED" );
                this.selectedBaitCard = card;

                baitDescLabel.text = card.BaitProduct.baitDescription;
                baitNameLabel.text = card.BaitProduct.baitName;
            }
            else { 
                card.Text = null;
                this.selectedBaitCard = null;

                baitDescLabel.text = null;
                baitNameLabel.text = null;
            }
        }

        /// <summary>
        /// Sends a purchase request for the first product of the remembered card behind a loading
        /// popup, with OnPurchaseBait as the result handler.
        /// </summary>
        void RequestPurchaseBait() {
            if( this.selectedBaitCard != null ) {
                SceneManager.Instance.Popup( "LoadingPopup" )
                    .ShowProgress< object >( ApiRequestFactory.PurchaseBait( selectedBaitCard.BaitProduct.products[ 0 ].productNum ), this.OnPurchaseBait );
            }
        }

        /// <summary>
        /// Any result that is not a Bait is ignored. The new amount is written into every card with
        /// the same baitNum, each card is refreshed, and the click logic runs on it, which toggles
        /// its selection when the amount is now positive.
        /// </summary>
        public void OnPurchaseBait( object result ) {
            if( result is Bait ) {
                Bait bait = result as Bait;

                List< BaitCard > baits = Items.FindAll( delegate( BaitCard c ) { 
                    return c.BaitProduct.baitNum == bait.baitNum; 
                });

                foreach( BaitCard bc in baits ) {
                    BaitProduct bp = bc.BaitProduct;
                    bp.amount = ( short ) bait.amount;
                    bc.BaitProduct = bp;
                    bc.Refresh();

                    OnClickBait( bc );
                }
            }
        }

        protected override void InitItem (BaitCard item, BaitProduct bait) {
            item.BaitProduct = bait;
        }

        /// <summary>
        /// Returns a new Bait built from the selected card's product, or null when no card is
        /// selected; OnClickReady passes this value to the deck panel.
        /// </summary>
        public Bait SelectedBait {
            get {
                return this.selectedBaitCard != null 
                    && this.selectedBaitCard.Selected 
                    ? new Bait( this.selectedBaitCard.BaitProduct ) : null;
            }
        }
	}

    [System.Serializable]
    public class PanelCapturedMonster : ListView< MonsterCard, MonsterCollectionData > {
        public UILabel CapturedMonsterCountLabel;
        public UILabel TotalMonsterCountLabel;
		public UIAtlas misteryMonsterAtlas;

        /// <summary>
        /// Cards for monsters not collected by combat are dimmed, except entries whose monsterNum
        /// is 0. Every card shows the monster name field and no frame.
        /// </summary>
        protected override void InitItem (MonsterCard card, MonsterCollectionData monster) {

			card.MonsterCollectionData = monster;
			
			card.Dimmed = monster != null && !monster.collectedByCombat && monster.monsterNum != 0;
			card.FrameVisible = false;
			
			MonsterCard.MonsterCardState state = card.State;
			state.statField = MonsterField.MONSTER_NAME;
			card.State = state;
		
			// Mystery monsters hide the frame and the card art and get an extra child sprite from
			// the same atlas in their place.
			if (monster.misteryMonster) {
				card.FramePanel.SetActive (false);
				card.CardTexture.gameObject.SetActive (false);
				
				GameObject mistery = NGUITools.AddChild (card.gameObject);
				UISprite misteryIcon = mistery.AddComponent<UISprite> ();
				misteryIcon.atlas = misteryMonsterAtlas;
				misteryIcon.spriteName = "icon_targetMonster";
				misteryIcon.MakePixelPerfect ();
			}

			if (monster.unique) {
				GameObject boss = NGUITools.AddChild (card.gameObject);
				// The boss badge sits 80 units above the card centre and slightly in front at z
				// -10.
				boss.transform.localPosition = new Vector3(0, 80, -10);
				UISprite bossSprite = boss.AddComponent<UISprite> ();
				bossSprite.atlas = misteryMonsterAtlas;
				bossSprite.spriteName = "icon_boss";
				bossSprite.MakePixelPerfect ();
			}

			if (monster.eventStageAppear) {
			}

			card.LongPressAction = OnLongPressCard;
		}

		/// <summary>
		/// Opens the monster info panel for the card; nothing happens for entries with monsterNum 0
		/// or when there is no SceneManager.
		/// </summary>
		void OnLongPressCard ( MonsterCard card ) {
			if( SceneManager.Instance == null || card.MonsterCollectionData == null || card.MonsterCollectionData.monsterNum == 0 ) {
				return;
			}
			
			SceneManager.Instance.ShowPanel( "BookMonsterInfoPanel", card.MonsterCollectionData );
		}

        public bool Show( Stage stage ) {
            CapturedMonsterCountLabel.text = stage.collectedMonsterCount.ToString();
            TotalMonsterCountLabel.text = stage.appearMonsterCount.ToString();
            // Event-stage monsters come first, then unique ones, then the rest. Monsters in the
            // same group compare equal, and List.Sort may leave them in any order.
            stage.stageAppearMonsters.Sort( delegate( MonsterCollectionData x, MonsterCollectionData y ) {
				if( x.eventStageAppear != y.eventStageAppear ) return x.eventStageAppear ? -1 : 1;
				if( x.unique != y.unique ) return x.unique ? -1 : 1;
                return 0;
            });

			// OnAddItem collects each card as InitList creates it.
			List<MonsterCard> cards = new List<MonsterCard>();

			OnAddItem = delegate(MonsterCard item, MonsterCollectionData value) {
				cards.Add(item);
			};

			if (!stage.cleared && stage.stageQualifyType == StageQualifyType.MONSTER_COLLECT && stage.qualifyMonster != null && stage.qualifyMonster.monsterNum != 0) {			
				MonsterCollectionData findMonster = stage.stageAppearMonsters.Find(delegate(MonsterCollectionData m) {
					return m.monsterNum == stage.qualifyMonster.monsterNum;
				});
				
			    if (findMonster != null && stage.cleared) {
					findMonster.misteryMonster = true;
				}
			}

			InitList( stage.stageAppearMonsters );
			return false;
		}
	}

    public PanelTargetMonsterClear TargetMonsterClearPanel;
    public PanelWinCountClear WinCountClearPanel;

    public PanelBait BaitPanel;

    public PanelCapturedMonster CapturedMonsterPanel;

    public UILabel highscoreUser;
    public UILabel HighScoreLabel;
    public UILabel PlayerHighScoreLabel;

    public UILabel stageLabel;
    public UISprite stageSprite;
    public UILabel panelTitleLabel;
	
	public AudioClip cancelBait;
	public GameObject hardmodeTag;

    /// <summary>
    /// stage and isHardMode are set by Show and read later by OnClickReady and InitStageList.
    /// </summary>
    private Stage stage;
    /// <summary>
    /// Set from CapturedMonsterPanel.Show; Update consumes it once, in a later frame than the Show
    /// that built the list, and resets the scroll position.
    /// </summary>
    private bool resetScrollPosition;
    private bool isHardMode;

    void Update() {
        if( this.resetScrollPosition ) {
            this.resetScrollPosition = false;
            CapturedMonsterPanel.DraggablePanel.ResetPosition();
        }
    }

    /// <summary>
    /// Bundles the stage, the hard flag and the selected bait (null when none) and moves on to deck
    /// selection; tutorial is always off from this screen.
    /// </summary>
    void OnClickReady() {
        
        StageStartParam stageStartParam = new StageStartParam();
        
        stageStartParam.tutorial = false;
        stageStartParam.stage = this.stage;
        stageStartParam.hard = this.isHardMode;
        stageStartParam.bait = BaitPanel.SelectedBait;
        
        SceneManager.Instance.ShowPanel("CombatDeckSelectPanel", stageStartParam);
    }
	
	/// <summary>
	/// Requests the stage again for the given mode behind a loading popup and passes the result to
	/// InitStageList.
	/// </summary>
	IEnumerator InitializeStage(Stage stage, bool isHardMode) {

        yield return SceneManager.Popup( "LoadingPopup" ).ShowProgress< StageContainer >( ApiRequestFactory.GetStage( stage.themeNum, stage.stageNum, isHardMode ), InitStageList );
	}
	
	/// <summary>
	/// A missing container or stage is ignored. possibleCombat is copied from the container onto
	/// the stage before the stage is shown again with the current hard-mode flag.
	/// </summary>
	void InitStageList(StageContainer container = null) {

		if (container == null) {
			return;
		}

		if (container.stage == null) {
			return;
		}

		container.stage.possibleCombat = container.possibleCombat;

		Show(container.stage, this.isHardMode);
	}
	
    /// <summary>
    /// param[0] is the Stage, param[1] an optional hard-mode bool and param[2] an optional reload
    /// bool; missing or mistyped entries become null or false. Show(stage, true) shows hard mode at
    /// once, while Show(stage, false, true) fetches the stage first and re-enters through
    /// InitStageList without the reload flag, so it does not repeat.
    /// </summary>
    public override void Show (params object[] param)
    {
        this.stage = param.Length < 1 ? null : param[ 0 ] as Stage;
        this.isHardMode = param.Length >= 2 && param[ 1 ] is bool ? ( bool ) param[ 1 ] : false;
        var reload = param.Length >= 3 && param[ 2 ] is bool ? ( bool ) param[ 2 ] : false;

        // A reload needs a non-null stage, because its numbers are read here before the null check
        // below.
        if (reload) {
            SceneManager.Popup("LoadingPopup").ShowProgress<StageContainer>(ApiRequestFactory.GetStage(stage.themeNum, stage.stageNum, isHardMode), this.InitStageList);
            return;
        }

        if (stage == null) {
            return;
        }

		// The title is set only for the two known qualify types; any other type keeps the previous
		// text.
		if (stage.stageQualifyType == StageQualifyType.MONSTER_COLLECT) {
		 	panelTitleLabel.text = Localization.Localize("STAGE_INFO_TITLE_MONSTER");
		} else if (stage.stageQualifyType == StageQualifyType.WIN_COUNT) {
			panelTitleLabel.text = Localization.Localize("STAGE_INFO_TITLE_CLEAR");
		}
		
		hardmodeTag.SetActive(this.isHardMode);
        TargetMonsterClearPanel.Show( this.stage );
        WinCountClearPanel.Show( this.stage );
        BaitPanel.Show( this.stage );
        this.resetScrollPosition = CapturedMonsterPanel.Show( this.stage );

        // N0 formats with group separators and no decimals, so 1234567 reads 1,234,567 in a
        // culture that uses commas.
        this.HighScoreLabel.text = stage.stageBestScore.ToString("N0");
        this.PlayerHighScoreLabel.text = stage.playerBestScore.ToString("N0");

        this.highscoreUser.text = stage.bestScorePlayerNickname ?? string.Empty;
        // Theme 2 stage 5 gives the label '2-5' and the sprite name 'theme2'.
        this.stageLabel.text = String.Format( "{0}-{1}", this.stage.themeNum, this.stage.stageNum );
        this.stageSprite.spriteName = String.Format( "theme{0}", this.stage.themeNum );

		base.Show();
		
		// Must follow BaitPanel.Show, because it looks for the last-played bait among the cards
		// that call built.
		BaitPanel.Initialize();
	}
	

    public override void Restore (object param) {

        if( param != null ) {
        }

        base.Restore (param);
    }

    /// <summary>
    /// Only the first inserted bait, or the first modified one when none were inserted, is passed
    /// on; a sync with both passes only the inserted one.
    /// </summary>
    public override void  OnSyncInventoryData ( ResultModifyContainer data )
    {
        if( data.insertBaits != null && data.insertBaits.Count > 0 ) {
            BaitPanel.OnPurchaseBait ( data.insertBaits[ 0 ] );
        }
        else if( data.modifyBaits != null && data.modifyBaits.Count > 0 ) {
            BaitPanel.OnPurchaseBait( data.modifyBaits[ 0 ] );
        }
    }
}
