/*
 * Runs the theme selection screen. Start waits for a SceneManager, blocks clicks, loads the theme
 * list from the server into InitList, then starts either the theme tutorial or the looping
 * airplane sounds and fills in the player's level and inventory summary. InitList fills the fixed
 * array of list items, keeps the tower information and marks the item to centre on.
 * OnCompleteSceneAnimation then plays the unlock animation for a newly unlocked theme, or else
 * centres the marked item or the tower. Clicking a theme opens its cut scene or stage scene once
 * the player's tier reaches the theme's unlock tier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

using LitJson;

[AddComponentMenu("Zenrilin/Panel/ThemePanel")]
public class ThemePanel : PanelBase
{

	[Serializable]
	public class InventoryInformation {

		public GameObject root;
		public UILabel inventoryCounterLabel;
		public UISlider levelProgress;
		public UILabel levelProgressLabel;
		public UILabel levelLabel;
		public GameObject newtagObject;

		/// <summary>
		/// Does nothing without a player. The progress rate is a percentage, so 45 fills the slider
		/// to 0.45 and reads '45%'; at max level the label reads MAX. The counter and the new tag
		/// are hidden without an inventory, and the tag shows when any monster is newly collected.
		/// </summary>
		public void Initialize(Player player, Inventory inventory) {
			if (player == null) return;
		
			levelLabel.text = String.Format("Lv [beeb35]{0}", player.level);
			levelProgress.sliderValue = player.levelupProgressRate / 100.0f;
			levelProgressLabel.text = player.ReachMaxLevel() ? "MAX" : String.Format("{0}%", player.levelupProgressRate);
			
			if (inventory != null) {
				inventoryCounterLabel.text = String.Format("{0}[ffffff]/{1}", inventory.monsters.Count, player.inventorySlot);
			}
			inventoryCounterLabel.gameObject.SetActive(inventory != null);
			
			newtagObject.SetActive(inventory != null ? inventory.monsters.Find(m => m.newCollected) != null : false);
		}
	}

	// user information
	public InventoryInformation inventoryInformation;
	
	public GameObject ThemeListRoot;
	public UIDraggablePanel DraggablePanel;

	public ThemeListItem[] ThemeListItems;
	
	bool enableExit;
	
	public AudioClip soundAirplane1;
	public AudioClip soundAirplane2;
	
	AudioSource sourceAirplane1;
	AudioSource sourceAirplane2;
	
	double nextTime;
	
	public GameObject upgradeEffect;
	/// <summary>
	/// themeNum of the theme just unlocked for the player, read in InitList; 0 skips the unlock
	/// animation.
	/// </summary>
	int unlockAnimationTier;

	List<Theme> themeList;
	Theme startTheme;
	
	public AudioClip themeUnlockSoundEffect;
	
	public ThemeTowerInTheSky themeTowerInTheSky;
	ThemeDisplayMode themeDisplayMode = ThemeDisplayMode.NORMAL;

	enum ThemeDisplayMode {
		NORMAL,
		TOWER,
		RESERVED_1,
	}

	/// <summary>
	/// Adds two AudioSources at half volume for the airplane sounds and hides the upgrade effect
	/// until an unlock plays.
	/// </summary>
	void Awake() {
		nextTime = AudioSettings.dspTime + 5;
		
		sourceAirplane1 = gameObject.AddComponent<AudioSource>();
		sourceAirplane2 = gameObject.AddComponent<AudioSource>();
		
		sourceAirplane1.volume = 0.5f;
		sourceAirplane2.volume = 0.5f;
		
		upgradeEffect.SetActive(false);
	}
	
	IEnumerator Start() {
	    while (SceneManager == null) yield return null;
	    
		// Clicks stay disabled from here until OnCompleteSceneAnimation enables them again.
		SceneManager.EnableClick(false);
		
        yield return SceneManager.Popup("LoadingPopup").ShowProgress<List<Theme>>(ApiRequestFactory.GetThemeList(), InitList);
        
        Player player = SessionUtil.FindPlayer();
	
        
		// Players at the deck tutorial step get the theme tutorial from the asset bundle, and
		// enableExit stays false until it finishes; everyone else gets the background sounds when
		// bgm is configured.
		if (player != null && player.tutorialStatus == TutorialStatus.DECK) {
    		AssetBundle bundle = AssetBundleManager.getAssetBundle("tutorial", true);
    		
    		if (bundle != null) {
    			GameObject tutorial04 = (GameObject)bundle.Load("Tutorial_04_Theme", typeof(GameObject));
    			
    			Tutorial tutorial = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, tutorial04).GetComponent<Tutorial>();

				enableExit = false;				
				tutorial.OnFinishTutorial += delegate (System.Object sender, System.EventArgs e) {
					enableExit = true;
				};

                tutorial.Play();
    		}  	
    		if (bundle != null) {
    			// Unload(false) frees the bundle but keeps the tutorial object that was already
    			// instantiated from it.
    			bundle.Unload(false);
    		}
		} else {
			if (Constant.Configuration("bgm", null)) {
				StartCoroutine(PlayBackgroundSound());
			}
        }
        
        if (player != null) {
            inventoryInformation.Initialize(player, SceneManager.Inventory);
        }
        
		SceneManager.LoadComplete();
	}
	
	public override void Show(params object[] param) {
		base.Show(param);
		
		// A first parameter of 'tower' switches to tower mode, in which the tower is centred
		// instead of a theme item.
		if (param.Length > 0 && param[0] is string) {
		    string displayMode = param[0] as string;
		    
		    if (displayMode == "tower") {
                themeDisplayMode = ThemeDisplayMode.TOWER;
		    }
		}
	}
	
	/// <summary>
	/// Loops forever: the first clip plays two or three times (the integer Random.Range excludes
	/// 4), each time starting 0.1 s in and waiting its length minus 0.3 s, then the second clip
	/// plays once and waits 1.5 times its length minus 0.3 s.
	/// </summary>
	IEnumerator PlayBackgroundSound() {
		sourceAirplane1.clip = soundAirplane1;
		sourceAirplane1.loop = false;
		
		sourceAirplane2.clip = soundAirplane2;
		sourceAirplane2.loop = false;
		
		while(true) {
			yield return null;
				
			int playTimes = UnityEngine.Random.Range ( 2, 4);
			
			while(playTimes > 0) {
				sourceAirplane1.time = 0.1F;
				sourceAirplane1.Play();
				yield return new WaitForSeconds(soundAirplane1.length - 0.3f);
				
				playTimes -= 1 ;
			}
				
			playTimes = 1;
			while(playTimes > 0) {
				sourceAirplane2.time = 0.1F;
				sourceAirplane2.Play();
				yield return new WaitForSeconds(soundAirplane2.length*1.5f - 0.3f );
				
				playTimes -=1;
			}
		}
	}
	
	void Update() {
	}
	
	TowerInTheSkyInformation towerInformation;
	
	/// <summary>
	/// Event themes are skipped, and the other themes fill the items in order until the array is
	/// full; leftover items are hidden. prevThemeNum starts at 4 for tier 4 and up, otherwise 0,
	/// and a daily event theme the player can already open moves it to that theme's unlockTier. In
	/// normal mode the item whose themeNum equals it gets a ClickToCenter.
	/// </summary>
	void InitList(List<Theme> themes) {
		themeList = themes;

		Player player = SessionUtil.FindPlayer();
		
		if (player == null) {
			return;	
		}
		
		unlockAnimationTier = player.unlockThemeNum;
		
		int count = 0;
		bool isExistEventTheme = false;
		int prevThemeNum = player.tier >= 4 ? 4 : 0;
		foreach(Theme theme in themes) {
			// The first theme that carries hole data supplies the tower information.
			if (towerInformation == null && theme.hole != null) {
				towerInformation = theme.hole;
			}
			
			// 일일 이벤트 테마가 있을 경우 해금된 마지막 테마 다음이 이벤트 테마
			// 바로 region에 포커스를 맞춰주도록..
			if (theme.dailyEvent && theme.unlockTier <= player.tier) {
				prevThemeNum = theme.unlockTier;
			}
			
			if (theme.themeNum == unlockAnimationTier) {
				// The theme about to be unlocked is drawn locked by giving it unlockTier 99 until
				// its item's UnLock assigns a new tier.
				theme.unlockTier = 99;
			}

			if (theme.eventTheme) {
				isExistEventTheme = true;
			}  else {
				if (count < ThemeListItems.Length) {
					ThemeListItem item = ThemeListItems[ count ++ ];
					item.Theme = theme;
					item.ClickAction = t => OnClickTheme(t);

                    item.gameObject.SetActive(true);

					if (theme.themeNum == prevThemeNum && themeDisplayMode == ThemeDisplayMode.NORMAL) {
						item.gameObject.AddComponent<ClickToCenter>();
					}
				}
			}
		}

	    // Clicking the tower loads the 'loading' scene with the tower information.
	    this.themeTowerInTheSky.OnClick += () => this.SceneManager.GoToScene( "loading", this.towerInformation );
        this.themeTowerInTheSky.Initialize(this.towerInformation);

		for (int i = count; i < ThemeListItems.Length; ++i) {
			ThemeListItems[ i ].gameObject.SetActive(false);
		}
		
		ThemeListRoot.SetActive(true);
	}
	
	void OnCompleteSceneAnimation() {
		SceneManager.EnableClick(true);
		
		// unlock animation
		if (unlockAnimationTier != 0 && unlockAnimationTier <= ThemeListItems.Length) {
			SceneManager.EnableClick(false);
			
			StartCoroutine(PlayerUnlockAnimation());
		}
		// other animtion, focus on current unlocked theme.
		else {
		    // Tower mode centres the tower; otherwise the first item that InitList marked is
		    // centred. The ClickToCenter is destroyed once centring finishes.
		    ClickToCenter ctc = null;
		    if (this.themeDisplayMode == ThemeDisplayMode.TOWER) {
		        ctc = themeTowerInTheSky.gameObject.AddComponent<ClickToCenter>();
		    }
		    else {
    		    foreach (ThemeListItem item in ThemeListItems) {
    		        ctc = item.gameObject.GetComponent<ClickToCenter>();
    		        if (ctc != null) {
    		            break;
    		        }
    		    }
            }
            
            
            
            if (ctc != null) {
                ctc.onFinished = () => Destroy(ctc);
                ctc.OnClick();
            }
        }
	}
	
	/// <summary>
	/// Centres the unlocking item for half a second, plays the unlock sound and waits for the
	/// item's UnLock before hiding the effect and enabling clicks again.
	/// </summary>
	IEnumerator PlayerUnlockAnimation() {
		upgradeEffect.SetActive(true);
		
		ThemeListItem themeItem = ThemeListItems[ unlockAnimationTier - 1 ];
		
		ClickToCenter cc = themeItem.gameObject.AddComponent<ClickToCenter>();
		cc.OnClick();
	
		yield return new WaitForSeconds(0.5f);
	
		Destroy(cc);
		
		if (themeUnlockSoundEffect != null) {
			NGUITools.PlaySound(themeUnlockSoundEffect);
		}
		
		// start unlock animation
		yield return StartCoroutine(themeItem.UnLock(unlockAnimationTier));
	
		upgradeEffect.SetActive(false);
		SceneManager.EnableClick(true);
	}
	
	void OnClickDeck() {
		SceneManager.GoToScene("deck", null);
	}

	void OnClickHome() {
		SceneManager.GoToScene("main", null);
	}

	void OpenInventoryPopupMenu() {
		SceneManager.GoToScene("inventory", null);
	}
	
	void OnClickTheme(ThemeListItem item) {
		Player player = SessionUtil.FindPlayer();
		
		if (player == null || item.Theme == null) {			
			return;
		}
		
		// Locked themes show advice instead. Open themes go to the cut scene while displayCutScene
		// is false and straight to the stage scene otherwise.
		if( player.tier < item.Theme.unlockTier ) {
		    SceneManager.SmartAdviceOnAny( Zenrilin.Model.SmartAdvice.CheckPoint.RESERVED_1 );
		}
		else {
			if (!item.Theme.displayCutScene)
			{
				SceneManager.GoToScene( "cutScene1", item.Theme );
			}
			else
			{
				SceneManager.GoToScene("stage", item.Theme);
			}
		}
	}
	
	void OnClickEventTheme() {
	}
}
