/*
 * Displays one monster as a list card, including its texture, frame, level, cost, rarity, grade,
 * band, stat label, gem and skill icons, selection checkmark and dim overlay. Callers supply data
 * through the Monster, Enemy, MonsterCollectionData or MonsterNumber setters. Each of these
 * converts its input and assigns SimpleMonster, whose setter releases the old texture, flags a
 * reload and calls Refresh. Display flags live in one MonsterCardState value, and each flag setter
 * writes its field and then calls either Refresh or a narrower updater. Refresh rebuilds every
 * visible part from simpleMonster, monster and state, while Update animates the stat label outline
 * each frame for awakened monsters.
 */
using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Common/Monster Card")]
public class MonsterCard : ListViewItem<MonsterCard> {

    /// <summary>
    /// SMALL cards get textures composited by MonsterCardAtlas and small frame sprites. LARGE cards
    /// load their textures from bundles, use large frame sprites, and are the only type that
    /// honours the default-frame mode.
    /// </summary>
    public enum CardType {
        SMALL,
        LARGE
    }

    /// <summary>
    /// Holds every display flag in one value, so a caller can build it and pass it to Init or State
    /// in a single step. Use Create rather than default, because a default struct leaves
    /// frameVisible false and the frame would stay hidden.
    /// </summary>
    public struct MonsterCardState {
        public bool dimmed;
        public bool selectable;
        public bool selected;
        public bool frameVisible;
        public bool deckBand;
        public string bandText;
        public MonsterField? statField;
        public string cardTextureName;
        public string centerText;


        public static MonsterCardState Create() {
            return new MonsterCardState { frameVisible = true };
        }
    }

    /// <summary>
    /// Seconds for one sweep of the awakened outline from gradientColor1 to gradientColor2. A full
    /// back-and-forth cycle takes twice this long.
    /// </summary>
    private const float gradientDuration = 1f;

    public CardType Type;
    public GameObject BandPanel;
    public UILabel BandLabel;
    public UISprite BandSprite;

    public GameObject FramePanel;
	public UISprite Frame;
    public UILabel Level;
    public UILabel Cost;
    public UISprite Grade;
    public UISprite Rarity;
	public UILabel centerLabel;
	public UITexture CardTexture;

	public GameObject New;
	public GameObject DisabledSprite;
	public GameObject EventTagSprite;

    public GameObject SelectionPanelPrefab;
	public GameObject championshipBand;


	public bool EnableSkillIcon = true;

	public UILabel StatLabel;

	public Action<MonsterCard, bool> SelectAction;

	public UISprite skillIcon;
	public UIAtlas combatSkillAtlas;
	public UIAtlas workerSkillAtlas;

	public GameObject[] gemIcons;

	private GameObject selectionPanel;
	private GameObject check;
	private GameObject checkLabel;


    private SimpleMonster simpleMonster;
    private Monster monster; // null일 수도 있음.
    private Enemy enemy;
    private MonsterCollectionData monsterCollectionData;
    /// <summary>
    /// The first Refresh that finds a DisabledSprite captures these colors and then keeps them.
    /// This way dimming always blends from the original label colors instead of compounding on
    /// colors that are already dimmed.
    /// </summary>
    private Color? levelColor;
    private Color? costColor;
    private Color? disabledColor;


    private MonsterCardState state = MonsterCardState.Create();
    /// <summary>
    /// Set by the SimpleMonster setter after the old texture is released. It forces
    /// RefreshCardTexture to load again even though CardTexture may still hold a texture.
    /// </summary>
    private bool reloadCardTexture = true;

    private GameObject cachedGameObject;
    private Transform cachedTransform;

    /// <summary>
    /// Only ShowDefaultFrame sets this, and Refresh reads it only for LARGE cards.
    /// </summary>
    private bool defaultFrame;

    public int SlotNumber;

    private void Awake() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The first access caches the object. Transform goes through this property, so both caches
    /// come from a single lookup.
    /// </summary>
    public GameObject GameObject {
        get {
            if (cachedGameObject == null) {
                cachedGameObject = gameObject;
            }
            return cachedGameObject;
        }
    }

    public Transform Transform {
        get {
            if (cachedTransform == null) {
                cachedTransform = GameObject.transform;
            }
            return cachedTransform;
        }
    }

    /// <summary>
    /// Every data setter ends here. The current texture is released with the unload that matches
    /// Type, and the reload flag makes Refresh load the new monster's card. Assigning null still
    /// refreshes, which hides the frame because frameVisible then requires a monster.
    /// </summary>
    public SimpleMonster SimpleMonster {
        get { return simpleMonster; }
        set {
            simpleMonster = value;
            if (Type == CardType.LARGE) {
                MonsterCardAtlas.UnloadLargeMonsterCard(CardTexture);
            } else {
                MonsterCardAtlas.UnloadSmallMonsterCard(CardTexture);
            }
            reloadCardTexture = true;

            Refresh();
        }
    }

    /// <summary>
    /// Keeps the full Monster because the gem, skill, band, growable, awaken and name-tint logic in
    /// this class reads the monster field rather than simpleMonster.
    /// </summary>
    public Monster Monster {
        get { return monster; }
        set {
            monster = value;
            SimpleMonster = value == null ? null : SimpleMonster.Create(value);
        }
    }

    /// <summary>
    /// Changes only enemy and the simple form. The monster field keeps whatever it held before.
    /// </summary>
    public Enemy Enemy {
        get { return enemy; }
        set {
            enemy = value;
            SimpleMonster = value == null ? null : SimpleMonster.Create(value);
        }
    }

    /// <summary>
    /// The Enemy setter has already refreshed, but defaultFrame still held its previous value at
    /// that point. The second Refresh applies the default frame.
    /// </summary>
    public void ShowDefaultFrame(Enemy enemy)
    {
        Enemy = enemy;
        defaultFrame = true;
        Refresh();
    }

    /// <summary>
    /// Builds the card from the number alone and then hides the frame, so only the texture shows.
    /// This runs two refreshes, one from each assignment.
    /// </summary>
    public int? MonsterNumber {
        get { return SimpleMonster == null ? null : (int?)SimpleMonster.monsterNum; }
        set {
            SimpleMonster = value == null ? null : SimpleMonster.Create(value.Value);
            FrameVisible = false;
        }
    }

    public MonsterCollectionData MonsterCollectionData
    {
        get { return monsterCollectionData; }
        set
        {
            monsterCollectionData = value;
            SimpleMonster = value == null ? null : SimpleMonster.Create(value);
        }
    }

    public MonsterCardState State {
        get { return state; }
        set {
            state = value;
            Refresh();
        }
    }

    /// <summary>
    /// Turning selection off clears Selected first. That can fire SelectAction with false before
    /// this setter's own Refresh runs.
    /// </summary>
    public bool Selectable {
        get { return state.selectable; }
        set {
            state.selectable = value;
            if (!state.selectable) {
                Selected = false;
            }
            Refresh();
        }
    }
    /// <summary>
    /// A card that is not selectable coerces any value to false. Refresh and SelectAction run only
    /// when the stored value actually changes, so setting true twice fires the callback once.
    /// </summary>
    public bool Selected {
        get { return state.selected; }
        set {
            var newSelected = state.selectable ? value : false;
            if (state.selected != newSelected) {
                state.selected = newSelected;
                Refresh();
                if (SelectAction != null) {
                    SelectAction(this, state.selected);
                }
            }
        }
    }

    /// <summary>
    /// BandText, CenterText, DeckBand and StatField redraw only their own part instead of running a
    /// full Refresh.
    /// </summary>
    public string BandText {
        get { return state.bandText; }
        set {
            state.bandText = value;
            UpdateBand();
        }
    }

	public string CenterText {
		get { return state.centerText; }
		set {
			state.centerText = value;
			UpdateCenterLabel();
		}
	}

    public bool DeckBand {
        get { return state.deckBand; }
        set {
            state.deckBand = value;
            UpdateBand();
        }
    }

    public bool FrameVisible {
        get { return state.frameVisible; }
        set {
            state.frameVisible = value;
            Refresh();
        }
    }

    public bool Dimmed {
        get { return state.dimmed; }
        set {
            state.dimmed = value;
            Refresh();
        }
    }

    public MonsterField? StatField
    {
        get { return state.statField; }
        set {
            state.statField = value;
            UpdateStatLabel();
        }
    }

    /// <summary>
    /// The unload matching the card type runs here, so a small card's standalone texture is
    /// destroyed by this call.
    /// </summary>
    private void OnDestroy() {
        if (Type == CardType.LARGE) {
            MonsterCardAtlas.UnloadLargeMonsterCard(CardTexture);
        } else {
            MonsterCardAtlas.UnloadSmallMonsterCard(CardTexture);
        }
    }

    /// <summary>
    /// Picks the label text from statField. Numbers use "#,0" grouping, so 12345 shows as "12,345"
    /// under a comma-grouping culture. If no stat field is set or no monster is present, text stays
    /// null and the label is hidden.
    /// </summary>
    void UpdateStatLabel()
    {
        if (StatLabel != null)
        {
            var color = Color.white;
            string text = null;
            if (state.statField != null && simpleMonster != null)
            {
                switch (state.statField.Value)
                {
                    case MonsterField.ATTACK_POWER:
                        text = simpleMonster.monsterStat.attackPower.ToString("#,0");
                        break;
                    case MonsterField.DILIGENCY:
                        text = simpleMonster.monsterStat.diligency.ToString("#,0");
                        break;
                    case MonsterField.HP:
                        text = simpleMonster.monsterStat.hp.ToString("#,0");
                        break;
                    case MonsterField.CREATE_DTM:
                        // createDtm is read as milliseconds since the Unix epoch in UTC. A value
                        // from exactly two days ago gives an elapsed span of two days, which is
                        // then formatted in days.
                        var elapsed =  DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(simpleMonster.createDtm);
                        text = FunctionUtil.TimeSpanToStringDays(elapsed);
                        break;
                    default:
                        if (monster != null)
                        {
                            // Monster numbers 135 to 154 inclusive get a pink name color. All
                            // other names stay white, and so do enemies and number-only cards,
                            // because monster is used here.
                            if (monster.monsterNum >= 135 && monster.monsterNum <= 154)
                            {
                                color = new Color(255 / 255.0f, 135 / 255.0f, 222 / 255.0f, 255);                                
                            }
                        }
                            
                        text = simpleMonster.monsterName;
                        break;
                }
            }

            StatLabel.enabled = text != null;
            if (text != null)
            {
                StatLabel.text = text;
                StatLabel.color = color;
            }


            // Each update resets the outline to black. For awakened monsters, AnimateMonsterLabel
            // overwrites it again on every frame.
            StatLabel.effectColor = Color.black;
        }
    }

    void UpdateCenterLabel()
    {
        if (centerLabel != null)
        {
			centerLabel.text = state.centerText;
			// The center text is shown only while the card is not selectable and the text is not
			// empty, so it never overlaps the selection panel.
			centerLabel.gameObject.SetActive (!state.selectable && !string.IsNullOrEmpty(state.centerText));
        }
    }

    void UpdateBand() {
        var bandText = state.bandText;
        Color bandColor = new Color(25 / 255.0f, 25 / 255.0f, 25 / 255.0f, 200 / 255.0f);
        // An explicit bandText always wins. Without one, a deck band shows "COMBAT" for combat
        // monsters, or the localized first deck type for yard monsters, each with its own
        // translucent color. An empty result hides the panel.
        if (string.IsNullOrEmpty(bandText) && state.deckBand && monster != null) {
            if (monster.isCombatMonster) {
                bandText = Localization.instance.Get("COMBAT");
                bandColor = new Color(171 / 255.0f, 8 / 255.0f, 92 / 255.0f, 200 / 255.0f);
            } else if (monster.isYardMonster) {
                var firstDeckType = monster.FirstDeckType();
                bandText = firstDeckType == null ? string.Empty : Localization.instance.Get(firstDeckType.ToString());
                bandColor = new Color(7 / 255.0f, 135 / 255.0f, 71 / 255.0f, 200 / 255.0f);
            }
        }

        if (BandPanel != null) {
            BandPanel.SetActive(!string.IsNullOrEmpty(bandText));
        }
        if (BandLabel != null) {
            BandLabel.text = bandText ?? string.Empty;
        }
		// The sprite color is applied even when bandText is an empty string, because only null
		// skips it.
		if (bandText != null && BandSprite != null) {
			BandSprite.color = bandColor;
		}
    }

    /// <summary>
    /// CardTexture must be assigned, since it is read without a null check. A load happens whenever
    /// no texture is set or the reload flag is on.
    /// </summary>
    void RefreshCardTexture() {
		if(CardTexture.mainTexture == null || reloadCardTexture){
			if( Type == CardType.LARGE )
				MonsterCardAtlas.LoadLargeMonsterCard( CardTexture, simpleMonster);
			else
				MonsterCardAtlas.LoadSmallMonsterCard( CardTexture, simpleMonster);
		}
    }

    /// <summary>
    /// Blends the color toward disabledColor by that color's alpha and keeps the original alpha.
    /// For example, white blended with (0,0,0,0.5) gives (0.5,0.5,0.5). This needs disabledColor to
    /// have been captured, which happens only in Refresh when DisabledSprite exists.
    /// </summary>
    Color CalcDisabledColor(Color color) {
        var disabledColor = this.disabledColor.Value;
        var blend = disabledColor.a;
        var inv = 1.0f - blend;
        return new Color(color.r * inv + disabledColor.r * blend, color.g * inv + disabledColor.g * blend, color.b * inv + disabledColor.b * blend, color.a);
    }

    // NOTE: FrameVisible이 false로 되어 있으면 강제로 Frame을 보이지 않도록 함
    public void Refresh() {

		// The frame appears only when there is a monster, the monster is marked visible, and state
		// allows the frame.
		bool frameVisible = simpleMonster != null && simpleMonster.visible && state.frameVisible;

		// The selection panel is created lazily, on the first Refresh that finds the card
		// selectable. Its "Checkmark" and "Label" children are found by name, so the prefab must
		// contain both.
		if (state.selectable && selectionPanel == null) {
            if (SelectionPanelPrefab != null) {
                selectionPanel = NGUITools.AddChild(GameObject, SelectionPanelPrefab);
				var selectionPanelTransform = selectionPanel.transform;
				check = selectionPanelTransform.FindChild("Checkmark").gameObject;

				checkLabel = selectionPanelTransform.FindChild("Label").gameObject;
            }
        }

        if (selectionPanel != null) {
            selectionPanel.SetActive(state.selectable);

            if (check != null) {
                check.SetActive(state.selected);
            }
        }

        // The dim block runs only when a DisabledSprite is assigned. On later refreshes it reuses
        // the colors captured the first time.
        if( DisabledSprite != null) {

            if(levelColor == null && Level != null) {
                this.levelColor = Level.color;
            }
            if (costColor == null && Cost != null) {
                this.costColor = Cost.color;
            }
            if ( disabledColor == null ) {
                this.disabledColor = DisabledSprite.GetComponent<UISprite>().color;
            }

            if (Level != null) {
                Level.color = !state.dimmed ? levelColor.Value : CalcDisabledColor(levelColor.Value);
            }
            if (Cost != null ) {
                Cost.color = !state.dimmed ? costColor.Value : CalcDisabledColor(costColor.Value);
            }

            DisabledSprite.SetActive(state.dimmed);

        }

        // FramePanel must always be assigned, and Level must be assigned whenever the frame is
        // visible, because both are used without checks.
        FramePanel.SetActive(frameVisible);
        if (frameVisible) {
            var rarity = Rarity == null ? string.Empty : Rarity.spriteName;
            Level.text = simpleMonster.level.ToString();
            // This replaces the Level color chosen in the dim block above. Non-growable monsters
            // get red, which is dimmed only when disabledColor was captured. All others get a
            // fixed gold tone.
            if (monster != null && !monster.growable) {
                Level.color = !state.dimmed || disabledColor == null ? new Color(216 / 255.0f, 0 / 255.0f, 0 / 255.0f, 255) : CalcDisabledColor(new Color(216 / 255.0f, 0 / 255.0f, 0 / 255.0f, 255));
            } else {
                Level.color = new Color(246 / 255.0f, 198 / 255.0f, 126 / 255.0f);
            }
            if (Cost != null) {
                Cost.text = simpleMonster.deckCost.ToString();
            }
            
            if (Type == CardType.SMALL) {
				if(Frame != null){
					Frame.spriteName = SpriteName.SmallMonsterCardFrame(simpleMonster);
				}
				if (Grade != null) { 
					Grade.spriteName = SpriteName.SmallMonsterCardGrade(simpleMonster);
				}
				if(Rarity != null){
					Rarity.spriteName = SpriteName.SmallMonsterCardRarity(simpleMonster);
				}
            } else {
                // Default mode uses the common base sprite shifted to x = 7, and hides grade,
                // level and the "LabelText" child. The normal branch below moves the frame back to
                // x = 0 but does not re-show those objects.
                if(defaultFrame) {

                    if (Frame != null) {
						Frame.spriteName = "cardCommon_l_base";
					}
					Frame.MakePixelPerfect();
					Frame.transform.localPosition = new Vector3(7, Frame.transform.localPosition.y, Frame.transform.localPosition.z);

                    if (Grade != null) {
                        Grade.gameObject.SetActive(false);
                    }

					if(Rarity != null){
						Rarity.spriteName = SpriteName.LargeMonsterCardRarity(simpleMonster);
					}
					if(Level != null){
						Level.gameObject.SetActive(false);
					}

					FramePanel.transform.FindChild("LabelText").gameObject.SetActive(false);
                } else {

					if(Frame != null){
						Frame.spriteName = SpriteName.LargeMonsterCardFrame(simpleMonster);
					}
					Frame.MakePixelPerfect();
					Frame.transform.localPosition = new Vector3(0, Frame.transform.localPosition.y, Frame.transform.localPosition.z);


					if (Grade != null) { 
						Grade.spriteName = SpriteName.LargeMonsterCardGrade(simpleMonster);
					}

					if(Rarity != null){
						Rarity.spriteName = SpriteName.LargeMonsterCardRarity(simpleMonster); 
					}

                }
            }

            // The rarity name was saved before the sprite updates. The sprite is resized only when
            // its name actually changed.
            if (Rarity != null && rarity != Rarity.spriteName) {
                Rarity.MakePixelPerfect();
            }

            // Gems are shown only when exactly three icon slots exist and a full Monster is
            // present. Each slot appears only when its id is positive and the gem lookup returns a
            // value; otherwise that slot is hidden.
            if(gemIcons != null && gemIcons.Length == 3 && monster != null) {
                if(monster.gemFirst > 0) {
                    var firstGem = monster.GetFirstGem();
                    if(firstGem != null) {
                        gemIcons[0].GetComponent<UISprite>().spriteName = SpriteName.GetGemIconSpriteName(firstGem);
                        gemIcons[0].SetActive(true);
                    } else {
                        gemIcons[0].SetActive(false);
                    }
                } else {
                    gemIcons[0].SetActive(false);
                }
                if(monster.gemSecond > 0) {
                    var secondGem = monster.GetSecondGem();
                    if(secondGem != null) {
                        gemIcons[1].GetComponent<UISprite>().spriteName = SpriteName.GetGemIconSpriteName(secondGem);
                        gemIcons[1].SetActive(true);
                    } else {
                        gemIcons[1].SetActive(false);
                    }
                }
                else {
                    gemIcons[1].SetActive(false);
                }
                if(monster.gemSkill > 0) {
                    var skillGem = monster.GetSkillGem();
                    if(skillGem != null) {
                        gemIcons[2].GetComponent<UISprite>().spriteName = SpriteName.GetGemIconSpriteName(skillGem);
                        gemIcons[2].SetActive(true);
                    } else {
                        gemIcons[2].SetActive(false);
                    }
                } else {
                    gemIcons[2].SetActive(false);
                }
            } else if(gemIcons != null) {
                foreach(var gemIcon in gemIcons) {
                    gemIcon.SetActive(false);
                }
			}

		} else if(gemIcons != null ) {
			foreach(var gemIcon in gemIcons) {
				gemIcon.SetActive(false);
			}
		}

        if (New != null) {
			New.SetActive( simpleMonster != null && simpleMonster.newCollected);
        }

        // These updaters run whether or not the frame is visible, so the texture, labels and band
        // still track the current data.
        SetMonsterSkillIcon();

        RefreshCardTexture();

        UpdateStatLabel();
        UpdateBand();
		UpdateCenterLabel();
		UpdateChampionshipBand();

		// When no monster is set, the event tag keeps its previous active state.
		if( EventTagSprite != null && simpleMonster != null ){
			EventTagSprite.SetActive( simpleMonster.eventStageAppear );
		}
	}


	// 스킬 아이콘 셋팅. 보이게 하지 않으려면 EnableSkillIcon 를 false로
	void SetMonsterSkillIcon(){
		// With no skillIcon assigned this does nothing. With EnableSkillIcon false it only hides
		// the icon.
		if(skillIcon == null) {
			return;
		}

		if(!EnableSkillIcon){
			skillIcon.gameObject.SetActive(false);
			return;
		}

		CombatSkill combatSkill = monster != null ? monster.combatSkill : null;
		WorkerSkill workerSkill = monster != null ? monster.workerSkill : null;

		if(combatSkill != null || workerSkill != null){
			// A combat skill takes precedence over a worker skill. The atlas is switched before
			// the sprite name so that the name is resolved in the matching atlas.
			if(combatSkill != null) {
				skillIcon.atlas = combatSkillAtlas;
				skillIcon.spriteName = SpriteName.CombatSkillIcon(combatSkill);
			} else if(workerSkill != null) {
				skillIcon.atlas = workerSkillAtlas;
				skillIcon.spriteName = SpriteName.WorkerSkillIcon(workerSkill);
			}
		}

		skillIcon.gameObject.SetActive(combatSkill != null || workerSkill != null);
	}


    /// <summary>
    /// The state is stored before Monster is assigned, so the single Refresh triggered by the
    /// setter chain already uses the new state.
    /// </summary>
    public void Init(Monster monster, MonsterCardState state) {

        this.state = state;
        Monster = monster;

    }
    public void Init(MonsterCollectionData monsterCollectionData, MonsterCardState state) {
        this.state = state;
        MonsterCollectionData = monsterCollectionData;
    }

    void Update()
    {
        // Runs ListViewItem's per-frame logic first. The outline animates only while the monster
        // is awakened.
        base.Update();

        if(monster != null)
        {
            if(monster.awaken)
            {
                AnimateMonsterLabel();
            }
        }
    }

    private Color gradientColor1 = new Color(229f / 255f, 0f, 0f);
    private Color gradientColor2 = new Color(72f / 255f, 218f / 255f, 1f);

    void AnimateMonsterLabel()
    {
        if (StatLabel != null)
        {
            // PingPong maps time onto a triangle wave between 0 and 1. At Time.time 1.25, the
            // value is 0.75, so the outline sits three quarters of the way toward gradientColor2.
            // MarkAsChangedLite makes the new outline color show.
            var time = Mathf.PingPong(Time.time, gradientDuration) / gradientDuration;
            StatLabel.effectColor = Color.Lerp(gradientColor1, gradientColor2, time);
            StatLabel.MarkAsChangedLite();
        }
    }

	// 챔피언쉽 표시하고 싶지 않다고하여 강제로 끔
	public void UpdateChampionshipBand()
	{
		if (championshipBand != null)
		{
			championshipBand.SetActive(false);
		}
	}
}
