/*
 * Shows one monster's collection-book details: a card, stats, skill slots and bait cards, with
 * toggles between normal and awakened forms and between worker and fighter displays. Show takes a
 * MonsterCollectionData. If either stat block is missing, it fetches the full data behind a
 * loading popup. onLoadMonsterData then runs Init, Refresh and the base show, in that order.
 * Refresh turns the data into a SimpleMonster for the current awaken flag and display type, and
 * gives it to the card and to MonsterInfoPanel, which fills the nested SkillPanel slots.
 */
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Panel/BookMonsterInfoPanel")]
public class BookMonsterInfoPanel : PanelBase
{
    [System.Serializable]
    public class SkillPanel
    {
        public GameObject layer;
        public UISprite SkillIcon;
        public UISprite WorkerSkillIcon;
        public UILabel SkillName;
        public UILabel passiveLabel;
        public CombatSkill CombatSkill;
        public WorkerSkill WorkerSkill;
        public bool isSkillEnabled;

        /// <summary>
        /// Fills the slot with a worker skill, showing the worker icon and hiding the combat icon.
        /// Enabled skills get a white icon and a fixed light name tint; disabled ones are grey. The
        /// passive label is never shown for worker skills.
        /// </summary>
        public void Show(WorkerSkill skill, bool skillEnabled = true)
        {
			isSkillEnabled = skillEnabled;

			WorkerSkillIcon.spriteName = SpriteName.WorkerSkillIcon(skill);

			if (skillEnabled)
			{
				WorkerSkillIcon.color = Color.white;
				this.SkillName.color = new Color(252f / 255f, 228f / 255f, 186f / 255f);
			}
			else
			{
				WorkerSkillIcon.color = Color.gray;
				this.SkillName.color = Color.gray;
			}

            SkillName.text = skill.skillName;
            CombatSkill = null;
            WorkerSkill = skill;
            SkillIcon.gameObject.SetActive(false);
            WorkerSkillIcon.gameObject.SetActive(true);
            if (passiveLabel != null)
                passiveLabel.gameObject.SetActive(false);
            layer.SetActive(true);
        }

        /// <summary>
        /// Mirrors the worker overload, but the optional passive label appears only when the
        /// skill's SkillType is PASSIVE.
        /// </summary>
        public void Show(CombatSkill skill, bool skillEnabled = true)
        {
			isSkillEnabled = skillEnabled;

			SkillIcon.spriteName = SpriteName.CombatSkillIcon(skill);

			if (skillEnabled)
			{
				SkillIcon.color = Color.white;
				this.SkillName.color = new Color(252f / 255f, 228f / 255f, 186f / 255f);
			}
			else
			{
				SkillIcon.color = Color.gray;
				this.SkillName.color = Color.gray;
			}

            SkillName.text = skill.skillName;
            CombatSkill = skill;
            WorkerSkill = null;
            SkillIcon.gameObject.SetActive(true);
            WorkerSkillIcon.gameObject.SetActive(false);
            if (passiveLabel != null)
                passiveLabel.gameObject.SetActive(skill.SkillType == SkillType.PASSIVE);
            layer.SetActive(true);
        }

        /// <summary>
        /// Unlike HideIcon, this deactivates the whole layer, so an unused slot disappears. It
        /// still assigns the sprite for a null combat skill and leaves the combat icon active
        /// inside the hidden layer.
        /// </summary>
        public void ShowEmpty()
        {
            SkillIcon.spriteName = SpriteName.CombatSkillIcon(null);
            SkillIcon.gameObject.SetActive(true);
            WorkerSkillIcon.gameObject.SetActive(false);
            if (passiveLabel != null)
                passiveLabel.gameObject.SetActive(false);
            SkillName.text = string.Empty;
            CombatSkill = null;
            WorkerSkill = null;
            layer.SetActive(false);
        }

        public void HideIcon()
        {
            SkillName.text = string.Empty;
            CombatSkill = null;
            WorkerSkill = null;
            if (passiveLabel != null)
                passiveLabel.gameObject.SetActive(false);
            SkillIcon.gameObject.SetActive(false);
            WorkerSkillIcon.gameObject.SetActive(false);
        }
    }

    [System.Serializable]
    public class MonsterInfoPanel
    {
        public UILabel DeckCost;
        public UILabel MonsterName;
        public UILabel MonsterStory;
        public UILabel Hp;
        public UILabel AttackPower;
        public UILabel Diligency;
        public UILabel CriticalAttackRate;
        public UILabel CriticalAttackFactor;

        public SkillPanel[] Skills;

        [System.Serializable]
        public class BaitCardList : ListView<BaitCard, BaitCollectionData>
        {
            public Vector3 BaitCardScale;

            protected override void InitItem(BaitCard card, BaitCollectionData bait)
            {
                card.transform.localScale = BaitCardScale;
                card.BaitCollectionData = bait;
            }
        }

        public BaitCardList BaitList;

        /// <summary>
        /// Only the skills matching displayType are listed: combatSkills for FIGHTER, workerSkills
        /// for WORKER. displaySkillIndex stops at Skills.Length, so extra skills are dropped. For
        /// example, with three slots and a fighter that has two combat skills, slots 0 and 1 are
        /// filled and slot 2 is cleared by ShowEmpty.
        /// </summary>
        public void Show(MonsterCollectionData monster, SimpleMonster simpleMonster, MonsterType displayType)
        {
            var stat = simpleMonster.monsterStat;

            DeckCost.text = monster.deckCost.ToString();
            MonsterName.text = monster.monsterName;

            // An awakened monster's name gets a black outline offset by 2 in each axis; Update
            // then cycles the outline colour.
            if (monster.awaken)
            {
                MonsterName.effectStyle = UILabel.Effect.Outline;
                MonsterName.effectColor = Color.black;
                MonsterName.effectDistance = new Vector2(2f, 2f);
            }
            else
            {
                MonsterName.effectStyle = UILabel.Effect.None;
            }

            MonsterStory.text = monster.monsterStory;

            Hp.text              = stat.hp.ToString("N0");
            AttackPower.text     = stat.attackPower.ToString("N0");
            Diligency.text       = stat.diligency.ToString("N0");
            // The rate is shown as a percentage with two decimals, so 0.125 becomes "12.50".
            CriticalAttackRate.text   = (stat.criticalAttackRate * 100).ToString("0.00");
            CriticalAttackFactor.text = stat.criticalAttackFactor.ToString("0.00");

            int displaySkillIndex = 0;

            if (monster.combatSkills != null)
            {
                if (displayType == MonsterType.FIGHTER)
                {
                    foreach (var skill in monster.combatSkills)
                    {
                        if (displaySkillIndex < Skills.Length)
                        {
                            Skills[displaySkillIndex++].Show(skill, true);
                        }
                    }
                }
            }
            if (monster.workerSkills != null)
            {
                if (displayType == MonsterType.WORKER)
                {
                    foreach (var skill in monster.workerSkills)
                    {
                        if (displaySkillIndex < Skills.Length)
                        {
                            Skills[displaySkillIndex++].Show(skill, true);
                        }
                    }
                }
            }

            // Clears every slot not filled above, so skills from a previous monster or mode do not
            // linger.
            for (var i = displaySkillIndex; i < Skills.Length; i++)
            {
                Skills[i].ShowEmpty();
            }

            BaitList.InitList(monster.baits);
        }
    }

    public GameObject CardPrefab;
    public GameObject CardPanel;
    public MonsterInfoPanel MonsterInfo;
    public GameObject NormalMode;
    public GameObject AwakenMode;
    public GameObject monsterAwakenLock;
    public GameObject workerMode;
    public GameObject fighterMode;

    /// <summary>
    /// Reset to false on every Show, while displayType keeps its value from one show to the next.
    /// </summary>
    private bool awaken = false;
    private MonsterType displayType;

    private MonsterCard Card;
    private MonsterCollectionData monster;
    private SimpleMonster simpleMonster;

    private void Start()
    {

    }

    /// <summary>
    /// Must run before Refresh, which writes to Card. The card is created under CardPanel only once
    /// and reused by later shows. The lock object is shown when monster.awaken is false.
    /// </summary>
    private void Init()
    {
        if (Card == null)
        {
            var card = (GameObject)NGUITools.AddChild(CardPanel, CardPrefab);
            Card = card.GetComponent<MonsterCard>();
        }

        MonsterInfo.BaitList.OnClickItem = OnClickBait;

        if (monster != null)
            monsterAwakenLock.SetActive(monster.awaken == false);
    }

    private void OnClickBait(BaitCard card)
    {
        this.SceneManager.Popup<BaitInfoPopup>("BaitInfoPopup").Show(card.BaitCollectionData);
    }

    /// <summary>
    /// When monster.awaken is false, an OK popup with the MONSTERBOOK_NO_AWAKEN message appears and
    /// nothing toggles. Otherwise the local awaken flag flips and the view is rebuilt.
    /// </summary>
    private void OnClickToggleAwaken()
    {
        if (monster.awaken == false)
        {
            this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MONSTERBOOK_NO_AWAKEN", null, null);
        }
        else
        {
            if (awaken == true || monster.awaken == true)
            {
                awaken = !awaken;
                Refresh();
            }
        }
    }

    private void OnClickToggleType()
    {
        displayType = displayType == MonsterType.WORKER ? MonsterType.FIGHTER : MonsterType.WORKER;
        Refresh();
    }

    private void OnClickGenPos()
    {
        this.SceneManager.Popup<MonsterGenPosPopup>("MonsterGenPosPopup").Show(monster);
    }

    private void OnClickStory()
    {
        this.SceneManager.Popup<MonsterStoryPopup>("MonsterStoryPopup").Show(monster);
    }

    private void OnClickEnlarge()
    {
        this.SceneManager.Popup<MonsterCardPopup>("MonsterCardPopup").Show(monster, awaken);
    }

    /// <summary>
    /// These handlers use fixed slot indexes 0 to 2, so Skills needs at least three entries.
    /// </summary>
    private void OnPressSkill1()
    {
        ShowSkillPopup(MonsterInfo.Skills[0]);
    }

    private void OnPressSkill2()
    {
        ShowSkillPopup(MonsterInfo.Skills[1]);
    }

    private void OnPressSkill3()
    {
        ShowSkillPopup(MonsterInfo.Skills[2]);
    }

    private void OnReleaseSkill()
    {

    }

    /// <summary>
    /// A combat skill takes priority if set. ignoreGrade is set to true on the skill object itself
    /// before it goes to SkillInfoPopup, so the flag stays set on that object afterwards. A slot
    /// with neither skill opens nothing.
    /// </summary>
    private void ShowSkillPopup(SkillPanel skill)
    {
        if (skill.CombatSkill != null)
        {
			skill.CombatSkill.ignoreGrade = true;

            this.SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(skill.CombatSkill);
        }
        else if (skill.WorkerSkill != null)
        {
			skill.WorkerSkill.ignoreGrade = true;

            this.SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup").Show(skill.WorkerSkill);
        }
    }

    private void ResetScrollPosition()
    {
        StartCoroutine(MonsterInfo.BaitList.ResetScrollPosition());
    }

    /// <summary>
    /// Every toggle ends up here, so the card, the info panel and the four mode objects are all
    /// updated from the same SimpleMonster.
    /// </summary>
    private void Refresh()
    {
        simpleMonster = monster.ToSimpleMonster(awaken, displayType);

        Card.SimpleMonster = simpleMonster;
        MonsterInfo.Show(monster, simpleMonster, displayType);

        AwakenMode.SetActive(awaken);
        NormalMode.SetActive(!awaken);
        workerMode.SetActive(displayType == MonsterType.WORKER);
        fighterMode.SetActive(displayType == MonsterType.FIGHTER);
    }

    /// <summary>
    /// Expects param[0] to be a MonsterCollectionData; with no parameter or another type, the panel
    /// hides at once. When fighterStat and workerStat are both present, the data is used as is.
    /// Otherwise it is requested by monsterNum and delivered to onLoadMonsterData.
    /// </summary>
    public override void Show(params object[] param)
    {
        Transform child = SceneManager.Instance.transform.FindChild("Ingame");

        if (child != null)
        {
            child.GetComponent<IngameManager>().SendMessage("OnLargeCardPopShow");
        }

        awaken = false;
        monster = param.Length == 0 ? null : param[0] as MonsterCollectionData;

        if (monster == null)
        {
            // Hide sends OnLargeCardPopBack, which pairs with the OnLargeCardPopShow sent above.
            Hide(false);
            return;
        }

        Debug.LogWarning(monster.deckCost);

        if (monster.fighterStat != null && monster.workerStat != null)
        {
            onLoadMonsterData(monster);
        }
        else
        {
            SceneManager.Instance.Popup("LoadingPopup").ShowProgress(
                ApiRequestFactory.GetMonsterCollectionInformation(monster.monsterNum),
                onLoadMonsterData,
                onApiError);
        }
    }

    /// <summary>
    /// A null result hides the panel. Otherwise the fetched data replaces monster before Init and
    /// Refresh read it, and the bait list scroll is reset after the panel is shown.
    /// </summary>
    private void onLoadMonsterData(MonsterCollectionData data)
    {
        if (data != null)
        {
            monster = data;

            Init();
            Refresh();
            base.Show(monster);

            ResetScrollPosition();
        }
        else
        {
            Hide(false);
        }
    }

    private bool onApiError(int code, string msg)
    {
        return false;
    }

    public override void Hide(bool onGoBack)
    {
        Transform child = SceneManager.Instance.transform.FindChild("Ingame");

        if (child != null)
        {
            child.GetComponent<IngameManager>().SendMessage("OnLargeCardPopBack");
        }

        base.Hide(onGoBack);
    }

    private void OnClickStatInfo()
    {
        this.SceneManager.Popup("PopupIconInfo").Show();
    }

    private void OnClickHelp()
    {
        this.SceneManager.Popup("PopupCardInfo").Show();
    }

    /// <summary>
    /// Time in seconds for one sweep from gradientColor1 to gradientColor2; the sweep back takes
    /// the same time.
    /// </summary>
    private readonly float gradientDuration = 1f;            //초단위
    private Color gradientColor1 = new Color(229f / 255f, 0, 0, 1f);
    private Color gradientColor2 = new Color(72f / 255f, 218f / 255f, 1f, 1f);

    /// <summary>
    /// Animates only while the loaded monster has awaken set, whichever form is currently
    /// displayed.
    /// </summary>
    void Update()
    {
        if (monster != null)
        {
            if (this.monster.awaken)
            {
                AnimateMonsterLabel();
            }
        }
    }

    private void AnimateMonsterLabel()
    {
        if (MonsterInfo.MonsterName != null)
        {
            // PingPong makes t climb from 0 to 1 and back, over twice gradientDuration. At
            // Time.time 1.25 it gives 0.75, a colour three quarters of the way to gradientColor2.
            var t = Mathf.PingPong(Time.time, gradientDuration) / gradientDuration;
            MonsterInfo.MonsterName.effectColor = Color.Lerp(gradientColor1, gradientColor2, t);
            MonsterInfo.MonsterName.MarkAsChangedLite();
        }
    }

}
