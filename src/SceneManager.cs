/*
 * Coordinates one Unity UI scene: it switches panels, builds popups on demand, moves between
 * scenes with a back stack, and sends server error codes to the right popup. Start looks up the
 * Panel and Popup roots, sets up the inventory, login and advice components, and shows
 * InitialPanel. Panels and popups are cached by name; a cache miss falls back to a child lookup,
 * then to a Resources prefab or the "popup" asset bundle. Two histories work together:
 * panelHistory unwinds panels inside the scene, and the static sceneHistory survives scene loads
 * so GoBack can reload the earlier scene with its saved parameter. The static Instance lets static
 * helpers such as ProcessApiError and ShowAlert reach the live manager; it is null before Start
 * and after OnDestroy.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;
using JsonWriter = LitJson.JsonWriter;


[AddComponentMenu("Zenrilin/Common/SceneManager")]
public class SceneManager : MonoBehaviour
{
    public delegate void OnPanelChangedEventHandler(PanelBase panel);
    public delegate void onCloseSmartAdviceEventDelegate(Zenrilin.Model.SmartAdvice.SmartAdvice advice);

    /// <summary>
    /// Prefix for Resources.Load. Popups are loaded from here only for the names listed in
    /// GetPopup; every other popup comes from the "popup" asset bundle.
    /// </summary>
    private const string PopupPrefabResourcePath = "Prefab/Popup/";
    /// <summary>
    /// Prefix for Resources.Load when a panel is neither cached nor present under the Panel root,
    /// e.g. "Prefab/Panel/" + "YardPanel".
    /// </summary>
    private const string PanelPrefabResourcePath = "Prefab/Panel/";

    public bool InventoryRequired = false;
    public CommonHeader HeaderPanel = null;
    public PanelBase InitialPanel = null;
    /// <summary>
    /// Last inventory change passed to NotifySyncInventoryData; GetRecentModify returns it.
    /// </summary>
    public Zenrilin.Model.ResultModifyContainer recentModifyData;
    public IAPobject iapObject;
    /// <summary>
    /// Assigned in Start and cleared in OnDestroy. Static helpers check it for null before showing
    /// any UI.
    /// </summary>
    public static SceneManager Instance = null;
    /// <summary>
    /// When true, LoadInventory passes the LoadingPopup to InventoryData.Load so loading progress
    /// is shown.
    /// </summary>
    public bool UsingLoadingPopup = true;

    private Transform panelRoot;
    private Transform popupRoot;
    /// <summary>
    /// Cache of panels keyed by GameObject name, filled by GetPanel and emptied entry by entry by
    /// DestroyPanel.
    /// </summary>
    private Dictionary<string, PanelBase> panels = new Dictionary<string, PanelBase>();
    /// <summary>
    /// Cache of popup transforms keyed by name. A destroyed popup can leave an entry that compares
    /// equal to null; GetPopup finds and replaces such entries.
    /// </summary>
    private Dictionary<string, Transform> popups = new Dictionary<string, Transform>();
    /// <summary>
    /// Back stack of panels, newest at index 0. SetCurrentPanel pushes the outgoing panel and
    /// GoBack pops it. currentPanel itself is never in this list.
    /// </summary>
    private List<PanelBase> panelHistory = new List<PanelBase>();

    [HideInInspector]
    public PanelBase currentPanel = null;

    /// <summary>
    /// Latch for the Escape key: it is cleared after one back press is handled and set again only
    /// once the key is released, so holding Escape fires once.
    /// </summary>
    private bool backKeyEnabled = false;

    /// <summary>
    /// Static so it outlives scene loads. Each entry pairs a scene name with the parameter to
    /// reopen it with, and index 0 is normally the current scene.
    /// </summary>
    private static List<KeyValuePair<string, object>> sceneHistory = new List<KeyValuePair<string, object>>();
    /// <summary>
    /// Set when LoadScene hands the load to the SceneTransition popup. The next scene's Start then
    /// shows the transition, and LoadComplete fades it out and clears the flag.
    /// </summary>
    private static bool isFromTransition = false;

    private Texture2D imageTutorial = null;
    private bool imageTutorialDrawing = false;
    private Texture2D imageTutorialBlank = null;
    /// <summary>
    /// Opacity of the help image drawn in OnGUI. Update raises it from 0 to 1 while
    /// imageTutorialDrawing is set.
    /// </summary>
    private float splashAlpha = 0f;
    private Rect imageTutorialImagePosition;
    private Rect imageTutorialPosition;
    /// <summary>
    /// One-shot flag: OnGUI draws a single opaque black frame after the help image is dismissed,
    /// then clears it.
    /// </summary>
    private bool closeImageTutorial = false;

    /// <summary>
    /// Destination names checked, after lowercasing, by LoadScene. A match sends the load through
    /// the SceneTransition popup instead of loading directly.
    /// </summary>
    private List<string> transitionScenes = new List<string> { "monsterBook", "main", "inventory", "yard", "stage", "theme" };
    public event OnPanelChangedEventHandler OnPanelChangedEvent;

    public InventoryData InventoryData { get; private set; }
    public LoginManager LoginManager { get; private set; }
    public SmartAdviceManager smartAdviceManager { get; private set; }

    public Action<Zenrilin.Model.SmartAdvice.SmartAdvice> onCloseSmartAdviceGameObject;
    public event onCloseSmartAdviceEventDelegate onCloseSmartAdviceEvent;

    private AchievementPopup achievementPopup;

    public Zenrilin.Model.Inventory Inventory
    {
        get
        {
            // Throws if InventoryData has not been resolved yet; Start assigns it from
            // GetComponent or AddComponent.
            return InventoryData.Inventory;
        }
    }


    /// <summary>
    /// Gets the child component.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="t">Transform</param>
    /// <param name="child">Child name</param>
    /// <returns></returns>
    T GetChildComponent<T>(Transform t, string child) where T : Component
    {
        // Searches direct children only, by exact name, so panels and popups must keep the names
        // given to them when they were created.
        Transform tChild = t.FindChild(child);
        return tChild == null ? null : tChild.GetComponent<T>();
    }


    /// <summary>
    /// Initializes the header.
    /// </summary>
    void InitHeader()
    {
        // A HeaderPanel set in the inspector wins; otherwise the header is found at the child path
        // Header/CommonHeader, and it stays null if either part is missing.
        if (HeaderPanel == null)
        {
            Transform header = transform.FindChild("Header");

            if (header != null)
            {
                HeaderPanel = GetChildComponent<CommonHeader>(header, "CommonHeader");
            }
        }
    }


    /// <summary>
	/// Click timer.
	/// </summary>
	public void EnableClick(bool e, float timer = 0f)
    {
        // The check reads the click state before it is overwritten below. EnableClick(false, 2)
        // while clicks are on starts a timer that turns them back on after 2 seconds; any call
        // without a positive timer cancels a pending timer.
        if (timer > 0f && UICamera.enableNotiy)
        {
            // Started by name so that StopCoroutine("ClickTimer") can cancel it.
            StartCoroutine("ClickTimer", timer);
        }
        else
        {
            StopCoroutine("ClickTimer");
        }

        UICamera.enableNotiy = e;
    }


    /// <summary>
    /// Re-enables clicks after the delay and clears any timer through the EnableClick(true, 0)
    /// path.
    /// </summary>
    IEnumerator ClickTimer(float timer)
    {
        yield return new WaitForSeconds(timer);
        EnableClick(true, 0);
    }


    void InitializeScreen()
    {
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        // The three ingame scenes keep the orientation they already have; every other scene may
        // auto-rotate between the two landscape orientations.
        if (Application.loadedLevelName == "ingame" || Application.loadedLevelName == "essenceDungeonIngame" || Application.loadedLevelName == "raidIngame")
        {
            Screen.orientation = Screen.orientation;
        }
        else
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }

        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);

        // Height over width. A 1024x768 screen gives 0.75, so it and anything squarer get every
        // active camera squeezed to 88% of the height, starting 4% up from the bottom.
        float rate = (float)Screen.height / (float)Screen.width;

        if (rate >= 0.75f && root != null)
        {
            Camera[] cams = NGUITools.FindActive<Camera>();
            for (int i = 0; i < cams.Length; ++i)
            {
                cams[i].rect = new Rect(0.0f, 0.04f, 1.0f, 0.88f);
            }
        }
    }



    /// <summary>
    /// Runs as a coroutine so it can wait for the inventory to load before the panel is shown. The
    /// steps are ordered: roots first, because Popup and InitAchievementPopup need popupRoot.
    /// </summary>
    IEnumerator Start()
    {
        InitializeScreen();

        Instance = this;

        InitHeader();

        panelRoot = transform.FindChild("Panel");
        popupRoot = transform.FindChild("Popup");

        if (popupRoot == null)
        {
            // Makes a Popup root when the scene has none, placed at z -200 relative to the
            // manager.
            popupRoot = new GameObject("Popup").transform;
            popupRoot.parent = transform;
            popupRoot.localPosition = new Vector3(0, 0, -200);
            popupRoot.localScale = Vector3.one;
        }

        if (isFromTransition)
        {
            // The previous scene loaded through the transition popup, so a new copy is shown here
            // to cover the loading scene until LoadComplete fades it out.
            SceneTransition transition = Popup<SceneTransition>("SceneTransition");
            transition.Show();
        }

        InitAchievementPopup();

        if (InventoryRequired && Inventory == null)
        {
            yield return StartCoroutine(LoadInventory());
        }

        InventoryData = GetComponent<InventoryData>();
        LoginManager = GetComponent<LoginManager>();
        smartAdviceManager = GetComponent<SmartAdviceManager>();

        if (InventoryData == null)
        {
            InventoryData = gameObject.AddComponent<InventoryData>();
        }
        if (LoginManager == null)
        {
            LoginManager = gameObject.AddComponent<LoginManager>();
        }
        if (smartAdviceManager == null)
        {
            smartAdviceManager = gameObject.AddComponent<SmartAdviceManager>();
        }

        // The advice manager reports closed advice back through OnCloseSmartAdvice, which passes
        // it on to both listener types below.
        smartAdviceManager.sceneManager = this;
        smartAdviceManager.onCloseSmartAdvice = OnCloseSmartAdvice;

        if (HeaderPanel != null)
        {
            HeaderPanel.BackAction = () => GoBack();
        }

        object param = null;

        // If the top of the history already names this scene (ignoring case), it was reached
        // through GoToScene or GoBack and its saved parameter is passed to the first panel.
        // Otherwise this scene is pushed with no parameter.
        if (sceneHistory.Count > 0)
        {
            if (sceneHistory[0].Key.ToLower() == Application.loadedLevelName.ToLower())
            {
                param = sceneHistory[0].Value;
            }
            else
            {
                sceneHistory.Insert(0, new KeyValuePair<string, object>(Application.loadedLevelName, null));
            }
        }
        else
        {
            sceneHistory.Insert(0, new KeyValuePair<string, object>(Application.loadedLevelName, null));
        }

        if (InitialPanel != null)
        {
            if (param == null)
            {
                SetCurrentPanel(InitialPanel);
            }
            else
            {
                SetCurrentPanel(InitialPanel, param);
            }

            // The main and login scenes act as roots: the whole scene history is dropped once
            // their first panel is up, so GoBack from them finds nothing to unwind.
            if (Application.loadedLevelName == "main" || Application.loadedLevelName == "login")
            {
                sceneHistory.Clear();
            }
        }

        InitializeIAPobject();
    }


    void InitializeIAPobject()
    {
        // An existing object named IAPobject is reused by name; otherwise it is made from the
        // Resources prefab. iapObject stays null if neither exists.
        GameObject IAPObjectPref = GameObject.Find("IAPobject");

        if (IAPObjectPref == null)
        {
            GameObject Prefab = Resources.Load("Prefab/IAPobject", typeof(GameObject)) as GameObject;
            if (Prefab != null)
            {
                Debug.Log("IAPobject Created");
                IAPObjectPref = Instantiate(Prefab) as GameObject;
                IAPObjectPref.name = "IAPobject";
            }
            else
            {
                Debug.Log("no iapobject");
            }
        }

        if (IAPObjectPref != null)
        {
            iapObject = IAPObjectPref.GetComponent<IAPobject>();
        }
    }


    void OnDestroy()
    {
        // Clearing Instance makes the static helpers take their no-scene paths until the next
        // SceneManager starts.
        Instance = null;

        // ClickEvent 초기화
        EnableClick(true, 0);
    }


    public IEnumerator LoadInventory()
    {
        if (InventoryData == null)
        {
            InventoryData = gameObject.AddComponent<InventoryData>();
        }

        // InventoryData.Load is given the LoadingPopup only when UsingLoadingPopup is set; both
        // branches wait for the load to finish.
        if (UsingLoadingPopup)
        {
            yield return StartCoroutine(InventoryData.Load(Popup("LoadingPopup")));
        }
        else
        {
            yield return StartCoroutine(InventoryData.Load());
        }
    }


    /// <summary>
    /// Fire-and-forget version of LoadInventory for callers that cannot yield.
    /// </summary>
    public void LoadInventoryObject()
    {
        StartCoroutine(LoadInventory());
    }


    /// <summary>
    /// A null panel is ignored. Otherwise the outgoing panel is pushed to the front of panelHistory
    /// and hidden with Hide(false), the header is updated, and only then is the new panel shown
    /// with param.
    /// </summary>
    public void SetCurrentPanel(PanelBase panel, params object[] param)
    {
        if (panel != null)
        {
            if (currentPanel != null)
            {
                panelHistory.Insert(0, currentPanel);
                currentPanel.Hide(false);
            }

            currentPanel = panel;
            panel.SceneManager = this;

            OnPanelChanged(currentPanel);

            panel.Show(param);
        }
    }

    public void ResetPanelHistory()
    {
        panelHistory.Clear();
    }


    /// <summary>
    /// 패널변경 이벤트. 외부에서는 이벤트핸들러(OnPanelChangedEvent)에 등록하여 사용
    /// </summary>
    /// <param name="panel"></param>
    public void OnPanelChanged(PanelBase panel, bool force = false)
    {
        // Maps panel GameObject names to help-image asset names in the "tutorial" bundle. Only
        // panels listed here show the header's help button.
        Dictionary<string, string> helpImage = new Dictionary<string, string>()
        {
            { "StageReadyPanel", "HelpImage_1_1" },
            { "CombatDeckSelectPanel", "HelpImage_1_2" },
            { "MonsterInfoPanel", "HelpImage_2" },
            { "BookMonsterInfoPanel", "HelpImage_3" },
            { "CombatDeckSettingPanel", "HelpImage_4" },
            { "YardPanel", "HelpImage_5" },
            { "GrowMonsterPanel", "HelpImage_6" },
            { "UpgradeMonsterPanel", "HelpImage_7" },
            { "DailyMissionPanel", "HelpImage_8" },
            { "RaidReadyManager", "HelpImage_9" },
        };
		
        string panelName = panel.name;

        Debug.LogWarning("OnPanelChanged: " + panelName);

        Zenrilin.Model.Player player = SessionUtil.FindPlayer();
        // Nothing happens, not even the OnPanelChangedEvent call, until the player has finished
        // the tutorial. A missing player also returns early.
        if (player == null || player.tutorialStatus != Zenrilin.Model.TutorialStatus.COMPLETE) return;

        if (helpImage.ContainsKey(panelName))
        {
            CommonHeader.HeaderOptions option;

            option = panel.HeaderOptions;
            option.HelpVisible = true;

            option = HeaderPanel.Options;
            option.HelpVisible = true;
            HeaderPanel.Options = option;

            if (!force)
            {
                // The key is per panel and per player, e.g. "YardPanel-42" for player 42. Once it
                // is stored, the help image shows automatically only once; later calls reach it
                // only with force set.
                string key = string.Format("{0}-{1}", panelName, player.playerNum);

                if (PlayerPrefs.HasKey(key)) return;

                PlayerPrefs.SetInt(key, 1);
                PlayerPrefs.Save();
            }

            AssetBundle bundle = AssetBundleManager.getAssetBundle("tutorial", true);
            if (bundle != null)
            {
                // Loading the texture starts the fade-in in Update by zeroing splashAlpha and
                // setting imageTutorialDrawing. Unload(false) keeps the loaded texture alive.
                imageTutorial = bundle.Load(helpImage[panelName], typeof(Texture2D)) as Texture2D;

                splashAlpha = 0f;
                imageTutorialDrawing = true;

                bundle.Unload(false);
            }

            if (imageTutorial != null)
            {
                // A large trigger collider and a UIButtonMessage are added to the manager so that
                // a tap anywhere on it calls OnClickImageTutorial. Both are removed when the image
                // is dismissed.
                BoxCollider collider = gameObject.AddComponent<BoxCollider>();
                collider.size = new Vector3(1400, 1200, 1);
                collider.center = new Vector3(0, 0, -500);
                collider.isTrigger = true;

                UIButtonMessage button = gameObject.AddComponent<UIButtonMessage>();
                button.functionName = "OnClickImageTutorial";
                button.target = gameObject;

                imageTutorialPosition = new Rect(0, 0, Screen.width, Screen.height);
                imageTutorialBlank = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                imageTutorialBlank.SetPixel(0, 0, Color.black);
                imageTutorialBlank.Apply();

                float rate = (float)Screen.height / (float)Screen.width;
                Debug.Log(rate);

                //! adjust box
                if (rate >= 0.75f)
                {
                    // Screens at or above 0.75 are letterboxed. At 1024x768 the image is drawn at
                    // y 61.44 with height 675.84, matching the camera rect set in
                    // InitializeScreen.
                    imageTutorialImagePosition = new Rect(0, Screen.height * 0.08f, Screen.width, Screen.height * 0.88f);
                }
                else if (rate <= 0.57)
                {
                    // Wide screens at or below 0.57, such as 1920x1080 (0.5625), are pillarboxed:
                    // the image starts 4% in from the left and takes 88% of the width.
                    imageTutorialImagePosition = new Rect(Screen.width * 0.04f, 0, Screen.width * 0.88f, Screen.height);
                }
                else
                {
                    imageTutorialImagePosition = new Rect(0, 0, Screen.width, Screen.height);
                }

                Debug.Log(imageTutorialImagePosition);
            }
        }
        else
        {
            // Panels without a help image get the help button hidden again, so it does not carry
            // over from the previous panel.
            CommonHeader.HeaderOptions option = panel.HeaderOptions;
            option.HelpVisible = false;

            if (HeaderPanel != null)
            {
                option = HeaderPanel.Options;
                option.HelpVisible = false;
                HeaderPanel.Options = option;
            }
        }

        if (OnPanelChangedEvent != null)
        {
            OnPanelChangedEvent(panel);
        }
    }


    /// <summary>
    /// Taps are ignored while the image is still fading in. Once it has faded in, a tap clears the
    /// image, removes the tap catchers and asks OnGUI for one black frame.
    /// </summary>
    public void OnClickImageTutorial()
    {
        if (imageTutorialDrawing)
        {
            return;
        }

        imageTutorial = null;
        splashAlpha = 1f;

        BoxCollider collider = gameObject.GetComponent<BoxCollider>();
        if (collider != null)
        {
            GameObject.Destroy(collider);
        }

        UIButtonMessage button = gameObject.GetComponent<UIButtonMessage>();
        if (button != null)
        {
            GameObject.Destroy(button);
        }

        closeImageTutorial = true;
    }


    /// <summary>
    /// Returns the newest panelHistory entry, which is the panel shown before currentPanel, or null
    /// when the stack is empty.
    /// </summary>
    public PanelBase GetCurrentPanel()
    {
        if (panelHistory.Count > 0)
        {
            return panelHistory[0];
        }
        return null;
    }


    /// <summary>
    /// Swaps the panel without pushing the old one onto panelHistory, so GoBack skips it. The new
    /// panel is brought up with Restore(null) instead of Show.
    /// </summary>
    void ReplaceCurrentPanel(PanelBase panel)
    {
        if (currentPanel != null)
        {
            currentPanel.Hide(false);
        }

        currentPanel = panel;
        panel.SceneManager = this;
        panel.Restore(null);
    }


    /// <summary>
    /// Copies this object's UIAnchor camera into any anchor under t that has no camera yet,
    /// inactive children included. Nothing happens if the manager has no UIAnchor.
    /// </summary>
    void SetUiCamera(Transform t)
    {
        UIAnchor anchor = GetComponent<UIAnchor>();
        if (anchor != null)
        {
            foreach (var ancr in t.GetComponentsInChildren<UIAnchor>(true))
            {
                if (ancr.uiCamera == null)
                    ancr.uiCamera = anchor.uiCamera;
            }
        }
    }


    /// <summary>
    /// Resolves a panel from the cache, then from a child of the Panel root, then from the
    /// Resources prefab. A panel found either way is cached; a missing prefab returns null and
    /// caches nothing.
    /// </summary>
    public PanelBase GetPanel(string name)
    {
        PanelBase panel = null;

        if (!panels.ContainsKey(name))
        {
            panel = GetChildComponent<PanelBase>(panelRoot, name);

            if (panel == null)
            {
                Debug.Log("no prefab");

                GameObject Prefab = Resources.Load(PanelPrefabResourcePath + name, typeof(GameObject)) as GameObject;

                if (Prefab != null)
                {
                    panel = NGUITools.AddChild(panelRoot.gameObject, Prefab).GetComponent<PanelBase>();
                    // Renamed from the clone name to the plain name so later child lookups and
                    // DestroyPanel find it.
                    panel.transform.name = name;
                    SetUiCamera(panel.transform);
                }
                else
                {
                    Debug.Log("not found prefab");
                }
            }

            if (panel != null)
            {
                panels.Add(name, panel);
            }
        }
        else
        {
            panel = panels[name];
        }

        return panel;
    }


    /// <summary>
    /// Destroys the popup found through the cache or under the Popup root and drops its cache
    /// entry. An unknown name does nothing.
    /// </summary>
    public void RemovePopup(string name)
    {
        Transform popup = null;

        if (!popups.ContainsKey(name))
        {
            popup = popupRoot.FindChild(name);
        }
        else
        {
            popup = popups[name];
        }

        if (popup != null)
        {
            Destroy(popup.gameObject);
        }

        if (popups.ContainsKey(name))
        {
            popups.Remove(name);
        }
    }


	Transform GetPopup(string name)
	{
        // Only these popups load from Resources; every other name is loaded from the "popup" asset
        // bundle.
        List<string> prefabPopup = new List<string> { "CommonPopup", "ReincarnationPopup" };

        Transform popup = null;

        if (!popups.ContainsKey(name))
		{
			popup = popupRoot.FindChild(name);

			if (popup == null)
			{
                if (prefabPopup.Contains(name))
                {
                    popup = NGUITools.AddChild(popupRoot.gameObject, Resources.Load(PopupPrefabResourcePath + name, typeof(GameObject)) as GameObject).transform;
                }
                else
                {
                    var prefab = AssetBundleManager.getAssetBundle("popup", true);
                    if (prefab != null)
                    {
                        popup = NGUITools.AddChild(popupRoot.gameObject, prefab.Load(name, typeof(GameObject)) as GameObject).transform;
                        prefab.Unload(false);

                        CommonPopup cp = popup.GetComponent<CommonPopup>();
                        // Popups loaded from the bundle get fromBundle set, except LoadingPopup
                        // and BuyBaitPopup.
                        if (cp != null && name != "LoadingPopup" && name != "BuyBaitPopup")
                        {
                            cp.fromBundle = true;
                        }
                    }
                }

                if (popup != null)
				{
                    popup.name = name;
                    SetUiCamera(popup.transform);
				}
			}

            // SceneTransition is never cached, so each request searches the Popup root again.
            if (popup != null && name != "SceneTransition")
            {
                popups.Add(name, popup);
            }
		}
		else
		{
			popup = popups[name];

			// A cached transform that has since been destroyed compares equal to null. The entry
			// is dropped and the lookup runs again from the start, which can make a new instance.
			if (popup == null)
			{
				popups.Remove(name);
				popup = GetPopup(name);
			}
		}

		return popup;
	}


    /// <summary>
    /// Goes through SetCurrentPanel, so the current panel is pushed onto the back stack. A name
    /// that resolves to no panel does nothing.
    /// </summary>
    public void ShowPanel(string name, params object[] param)
    {
        SetCurrentPanel(GetPanel(name), param);
    }


    public void ReplacePanel(string name)
    {
        ReplaceCurrentPanel(GetPanel(name));
    }


    public int ActivePanelCount
    {
        get
        {
            // In the two ingame scenes this returns the constant 99 without counting; elsewhere it
            // counts the PanelBase components under the Panel root.
            if (Application.loadedLevelName == "ingame" || Application.loadedLevelName == "essenceDungeonIngame")
            {
                return 99;
            }
            else if (panelRoot != null)
            { 
                return panelRoot.GetComponentsInChildren<PanelBase>().Length;
            }

            return 0;
        }
    }


    /// <summary>
    /// Returns null when no popup with that name can be found or built, or when it lacks a T
    /// component.
    /// </summary>
    public T Popup<T>(string name) where T : Component
    {
        Transform popup = GetPopup(name);

        if (popup != null)
        {
            return popup.GetComponent<T>();
        }

        return null;
    }


    /// <summary>
    /// The popup whose name is its class name, e.g. Popup&lt;LoadingPopup&gt;().
    /// </summary>
    public T Popup<T>() where T : Component
    {
        return Popup<T>(typeof(T).Name);
    }


    public CommonPopup Popup(string name)
    {
        return Popup<CommonPopup>(name);
    }


    /// <summary>
    /// Shows the shared CommonPopup with an OK button. Both callbacks are passed to it.
    /// </summary>
    public void ShowMessage(string msg, Action okAction = null, Action cancelAction = null)
    {
        Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, okAction, cancelAction);
    }


    public GameObject Background
    {
        get
        {
            // Returns the first active child of the Background object, or null if none is active.
            Transform bg = transform.FindChild("Background");
            for (int i = 0; i < bg.childCount; ++i)
            {
                if (bg.GetChild(i).gameObject.activeSelf)
                {
                    return bg.GetChild(i).gameObject;
                }
            }
            return null;
        }
    }

    void Update()
    {
        // Escape goes first to the first active popup under the Popup root that is not tagged
        // NonPopup, and only when no popup takes it does it reach the current panel. It is ignored
        // while clicks are disabled.
        if (Input.GetKey(KeyCode.Escape))
        {
            if (backKeyEnabled)
            {
                if ( UICamera.enableNotiy )
                {
                    backKeyEnabled = false;

                    if (popupRoot != null)
                    {
                        for (int n = popupRoot.childCount, i = 0; i < n; i++)
                        {
                            Transform child = popupRoot.GetChild(i);

                            if (child.gameObject.activeSelf && child.gameObject.tag != "NonPopup")
                            {
                                child.SendMessage("OnBackButtonPressed", SendMessageOptions.DontRequireReceiver);
                                return;
                            }
                        }
                    }

                    if (currentPanel != null)
                    {
                        currentPanel.OnBackButtonPressed();
                    }
                }

            }
        }
        else
        {
            if (!backKeyEnabled)
            {
                backKeyEnabled = true;
            }
        }

        //! draw image
        if (imageTutorialDrawing)
        {
            // At 0.9 per second the image reaches the 0.95 cutoff after about 1.06 seconds;
            // splashAlpha is then snapped to 1 and the fade stops.
            splashAlpha += 0.9f * Time.deltaTime;

            if (splashAlpha > 0.95)
            {
                splashAlpha = 1f;
                imageTutorialDrawing = false;
            }
        }
    }


    /// <summary>
    /// Removes the panel from the cache, or finds it under the Panel root, and destroys it at once
    /// so later lookups by name do not find it.
    /// </summary>
    public void DestroyPanel(string name)
    {
        Debug.Log("** DestroyPanel " + name);

        PanelBase panel = null;

        if (!panels.ContainsKey(name))
        {
            panel = GetChildComponent<PanelBase>(panelRoot, name);
        }
        else
        {
            panel = panels[name];
            panels.Remove(name);
        }

        if (panel != null)
        {
            NGUITools.DestroyImmediate(panel.gameObject);
        }
    }


    /// <summary>
    /// With panels on the back stack, this pops one and restores it with param. With an empty stack
    /// it leaves the scene, reloading the previous one from sceneHistory.
    /// </summary>
    public void GoBack(object param = null)
    {
        if (panelHistory.Count == 0)
        {
            if (sceneHistory.Count > 0)
            {
                // Drops the current scene's entry.
                sceneHistory.RemoveAt(0);
            }

            // Skips entries that cannot be returned to: the ingame scenes, loading, any cutscene,
            // and further copies of the scene now loaded.
            while (sceneHistory.Count > 0 && (sceneHistory[0].Key == "ingame" || sceneHistory[0].Key == "essenceDungeonIngame" || sceneHistory[0].Key == "raidIngame" || sceneHistory[0].Key == "loading" || sceneHistory[0].Key.ToLower().StartsWith("cutscene") || Application.loadedLevelName.ToLower() == sceneHistory[0].Key.ToLower()))
            {
                sceneHistory.RemoveAt(0);
            }

            if (sceneHistory.Count > 0)
            {
                // The return param is merged into the target's saved parameter. An array has its
                // last slot overwritten in place; any other value v becomes { v, param }.
                // Inserting the new pair and then removing index 1 replaces the top entry.
                if (sceneHistory[0].Value != null && param != null)
                {
                    if (sceneHistory[0].Value is object[])
                    {
                        object[] array = (object[])sceneHistory[0].Value;

                        if (array.Length > 0)
                        {
                            array[array.Length - 1] = param;
                        }

                        sceneHistory.Insert(0, new KeyValuePair<string, object>(sceneHistory[0].Key, array));
                    }
                    else
                    {
                        sceneHistory.Insert(0, new KeyValuePair<string, object>(sceneHistory[0].Key, new object[] { sceneHistory[0].Value, param }));
                    }

                    sceneHistory.RemoveAt(1);
                }
            }

            // From the ingame scene the load always goes to emptyScene. Otherwise it goes to the
            // remaining top entry, or to main once the history is empty.
            if (Application.loadedLevelName == "ingame")
            {
                LoadScene("emptyScene", param);
            }
            else
            {
                LoadScene(sceneHistory.Count == 0 ? "main" : sceneHistory[0].Key, param);
            }
        }
        else
        {
            PanelBase panel;
            panel = currentPanel;

            // The previous panel becomes current before the old one is hidden with Hide(true), so
            // OnPanelChanged and Restore both see the panel being returned to.
            PanelBase previous = panelHistory[0];
            currentPanel = previous;
            panelHistory.RemoveAt(0);

            panel.Hide(true);

            // change panel
            OnPanelChanged(currentPanel);

            previous.Restore(param);
        }
    }


    /// <summary>
    /// Saves param on the current scene's history entry so a later GoBack to this scene reopens it
    /// with that param. The scene name must match the top key exactly, case included.
    /// </summary>
    public void SetSceneParameter(object param)
    {
        if (sceneHistory.Count > 0)
        {
            if (sceneHistory[0].Key == Application.loadedLevelName)
            {
                sceneHistory[0] = new KeyValuePair<string, object>(sceneHistory[0].Key, param);
            }
        }
    }


    /// <summary>
    /// Scenes that share the persistent Common3DBackground object instead of building their own
    /// background.
    /// </summary>
    static List<string> commonBackgroundScenes = new List<string> { "main", "achievement", "dailymission", "inventory", "myinfo", "notice", "setup", "gem" };

    void LoadScene(string scene, object param)
    {
        // When the next scene also uses the common background, it is detached and kept across the
        // load. Going to main with "tierupComplete" or "Reincarnation" destroys it instead.
        if (commonBackgroundScenes.Contains(scene))
        {
            GameObject bg = GetCommonBackground();
            if (bg != null)
            {
                if (scene == "main" && param is string && (string)param == "tierupComplete")
                {
                    GameObject.Destroy(bg);
                }
                else if (scene == "main" && param is string && (string)param == "Reincarnation")
                {
                    GameObject.Destroy(bg);
                }
                else
                {
                    bg.transform.parent = null;
                    DontDestroyOnLoad(bg);
                }
            }
        }

        Debug.Log(string.Format("*LoadLevel Started({0}, '{1}')", Time.realtimeSinceStartup, scene));

        // Loads the scene through the SceneTransition popup when one is available and sets
        // isFromTransition for the next scene; otherwise the scene loads directly with clicks
        // turned back on.
        if (transitionScenes.Contains(scene.ToLower()))
		{
			SceneTransition transition = Popup<SceneTransition>("SceneTransition");
			if (transition != null)
			{
				isFromTransition = true;

				transition.LoadScene(scene);
				return;
			}
		}

        EnableClick(true, 0f);

        StartCoroutine(performLoadLevel(scene));
    }


    IEnumerator performLoadLevel(string scene)
    {
        Application.LoadLevel(scene);
        yield return null;
    }


    /// <summary>
    /// If the top entry is already this scene (ignoring case), it is replaced rather than stacked,
    /// so repeated visits do not pile up entries.
    /// </summary>
    public void InsertHistory(string scene, object param)
    {
        if (sceneHistory.Count > 0)
        {
            if (sceneHistory[0].Key.ToLower() == scene.ToLower())
            {
                sceneHistory.RemoveAt(0);
            }
        }

        sceneHistory.Insert(0, new KeyValuePair<string, object>(scene, param));
    }


    public void RemoveHistory()
    {
        if (sceneHistory.Count > 0)
        {
            if (sceneHistory[0].Key.ToLower() == Application.loadedLevelName)
            {
                sceneHistory.RemoveAt(0);
            }
        }
    }


    /// <summary>
    /// Records the scene and param before loading, so the new scene's Start finds the entry at the
    /// top and passes param to its first panel.
    /// </summary>
    public void GoToScene(string scene, object param = null)
    {
        InsertHistory(scene, param);
        LoadScene(scene, param);
    }


    /// <summary>
    /// Called once the new scene is ready: it fades out the transition started by LoadScene and
    /// turns clicks back on.
    /// </summary>
    public void LoadComplete()
    {
        if (isFromTransition)
        {
            SceneTransition t = Popup<SceneTransition>("SceneTransition");

            t.Fadeout();
        }

        EnableClick(true, 0);

        isFromTransition = false;
    }


    public bool SmartAdviceOnEnter()
    {
        Debug.Log("SmartAdviceOnEnter: Called");
        return smartAdviceManager.CheckAdviceOnEnter();
    }


    public bool SmartAdviceOnLeave(StageStartParam param = null)
    {
        return smartAdviceManager.CheckAdviceOnLeave(param);
    }


    public bool SmartAdviceOnCombatResult(Zenrilin.Model.CombatResult result)
    {
        return smartAdviceManager.CheckAdviceOnCombatResult(result);
    }


    public bool SmartAdviceOnAny(Zenrilin.Model.SmartAdvice.CheckPoint point)
    {
        return smartAdviceManager.CheckAdviceOnAny(point);
    }


    /// <summary>
    /// Passes closed advice to both the Action field and the event, each only if something is
    /// assigned.
    /// </summary>
    void OnCloseSmartAdvice(Zenrilin.Model.SmartAdvice.SmartAdvice a)
    {
        Debug.Log("SceneManager:OnCloseSmartAdvice");
        if (onCloseSmartAdviceGameObject != null)
        {
            onCloseSmartAdviceGameObject(a);
        }

        if (onCloseSmartAdviceEvent != null)
        {
            onCloseSmartAdviceEvent(a);
        }
    }


    public void ResetSceneHistory()
    {
        sceneHistory.Clear();
    }


    /// <summary>
    /// Sends the message to the current panel and to every panel on the back stack. Panels without
    /// a receiver are skipped quietly.
    /// </summary>
    public void SendMessageToPanels(string methodName, object param)
    {
        if (currentPanel != null)
        {
            currentPanel.SendMessage(methodName, param, SendMessageOptions.DontRequireReceiver);
        }

        panelHistory.ForEach(go => print(go));
        panelHistory.ForEach(go => go.SendMessage(methodName, param, SendMessageOptions.DontRequireReceiver));
    }


    /// <summary>
    /// Every panel, visible or stacked, gets the inventory change, and the data is kept for
    /// GetRecentModify.
    /// </summary>
    public void NotifySyncInventoryData(Zenrilin.Model.ResultModifyContainer data)
    {
        if (currentPanel != null)
        {
            currentPanel.OnSyncInventoryData(data);
        }

        panelHistory.ForEach(go => go.OnSyncInventoryData(data));
        
        if (recentModifyData == null)
        {
            recentModifyData = new Zenrilin.Model.ResultModifyContainer();
        }
        recentModifyData = data;
    }


    public Zenrilin.Model.ResultModifyContainer GetRecentModify()
    {
        return recentModifyData;
    }


    /// <summary>
    /// Prefers AlertPopup and falls back to CommonPopup. Cancel quits the application and OK runs
    /// action. Returns true only when a popup was shown; otherwise action runs at once and false is
    /// returned.
    /// </summary>
    public static bool ShowAlert(string msg, Action action = null)
    {
        if (Instance != null)
        {
            CommonPopup p = Instance.Popup("AlertPopup");

            if (p == null)
            {
                p = Instance.Popup("CommonPopup");
            }

            if (p != null)
            {
                p.Show(CommonPopup.ButtonType.OK_CANCEL, msg, action, () => Application.Quit());
                return true;
            }
        }
        else
        {
            Debug.LogError(msg);
        }

        if (action != null)
        {
            action();
        }

        return false;
    }


    /// <summary>
    /// Builds or finds the AchievementPopup, except in the login scene. Tagging it NonPopup keeps
    /// the Escape handler in Update from sending it the back button.
    /// </summary>
    private void InitAchievementPopup()
    {
        string name = "AchievementPopup";
        Transform popup = popupRoot.FindChild(name);
        if (popup == null)
        {
            if (Application.loadedLevelName != "login")
            {
                var prefab = AssetBundleManager.getAssetBundle("popup", true);
                if (prefab != null)
                {
                    achievementPopup = NGUITools.AddChild(popupRoot.gameObject, prefab.Load(name, typeof(GameObject)) as GameObject).GetComponent<AchievementPopup>();
    
                    achievementPopup.transform.localPosition = new Vector3(achievementPopup.transform.localPosition.x, achievementPopup.transform.localPosition.y, -200);
                    prefab.Unload(false);
                }
            }
        }
        else
        {
            achievementPopup = popup.GetComponent<AchievementPopup>();
        }

        if (achievementPopup != null)
            achievementPopup.gameObject.tag = "NonPopup";
    }


    public AchievementPopup AchievementPopup
    {
        get
        {
            return achievementPopup;
        }
    }


    /// <summary>
    /// With a live manager and no full reset, the current scene is reloaded, except that the three
    /// ingame scenes go to main. A full reset, or no manager, always loads login.
    /// </summary>
    public static void ResetScene(bool fullReset = false)
    {
        if (Instance != null && fullReset == false)
        {
            string name = Application.loadedLevelName.ToLower();
            string loadScene = null;
            switch (name)
            {

                case "ingame":
                case "essencedungeoningame":
                case "raidingame":
                    loadScene = "main";
                    break;
                default:
                    loadScene = Application.loadedLevelName;
                    break;
            }
            if (string.IsNullOrEmpty(loadScene) == false)
                Application.LoadLevel(loadScene);
        }
        else
        {
            Application.LoadLevel("login");
        }
    }


    /// <summary>
    /// Before any alert, the loading popup and CommonPopup are hidden and clicks re-enabled, so the
    /// error popup cannot be blocked by an earlier state.
    /// </summary>
    public static void ProcessApiError(int code, string message)
    {
        Debug.Log(string.Format("*ProcessApiError({0}, {1})", code, message));

        if (Instance != null)
        {
            Instance.LoadingIndicator(false);
            Instance.Popup("CommonPopup").Hide();
            Instance.EnableClick(true, 0);
        }
        switch (code)
        {
            case 9001:
                // Each of these two codes shows a fixed message key, and confirming reloads the
                // current scene through ResetScene.
                ShowAlert("HTTP_CLIENT_EXCEPTION", () => ResetScene());
                break;
            case 9002:
                ShowAlert("PARSE_ERROR", () => ResetScene());
                break;
            case 300:
                if (Instance != null)
                {
                    Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ACCESS_DENIED", () => ResetScene(true), null);  // 서버에서 클라이언트의 요청을 처리하지 않았을 경위 세션 만료 팝업 발생시키고 클릭시 게임 로그인 씬 으로 이동
                }
                else
                {
                    ResetScene(true);
                }
                break;
            case 500:
                Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "GENERAL_ERROR", () => ResetScene(), null);
                break;
            case 1100:
            case 1101:
                // The server's own message is shown and confirming does nothing further, so the
                // scene stays as it is.
                ShowAlert(message, () => { });  // 승급/초월 실패 팝업으로 표시
                break;
            case 1500:
                // Outside login the server message is shown, and confirming does a full reset to
                // login. In the login scene the terms panel is opened with "reterm" instead.
                if (Instance == null)
                {
                    ResetScene(true);
                }
                else if (Application.loadedLevelName != "login")
                {
                    Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, message, () => ResetScene(true), null);
                }
                else
                {
                    Instance.ShowPanel("Panel6_Terms&Conditions", "reterm");
                }
                break;
            case 2001:
            case 2002:
            case 2003:
            case 2004:
            case 2005:
            case 2006:
            case 2007:
            case 2008:
            case 2009:
            case 2010:
            case 2011:
            case 3500:
            case 3501:
            case 3502:
            case 3503:
            case 3504:
            case 3505:
            case 3506:
            case 3507:
            case 3508:
            case 3509:
            case 3200:
            case 3201:
            case 3202:
            case 3203:
            case 3204:
            case 3205:
            case 3206:
            case 3207:
            case 10001:
            case 10002:
            case 10003:
            case 10004:
            case 10005:
            case 10006:
            case 10007:
            case 10008:
            case 600:
            case 601:
            case 602:
            case 603:
            case 604:
            case 605:
            case 606:
            case 701:
            case 702:
            case 703:
            case 704:
            case 705:
            case 706:
            case 707:
            case 2500:
            case 2501:
            case 2502:
            case 2503:
            case 2504:
            case 4000:
            case 4001:
            case 4002:
            case 4003:
            case 4004:
            case 3001:
            case 3002:
            case 3003:
            case 3004:
            case 3700:
            case 3701:
            case 3702:
            case 3703:
            case 1301:
            case 1302:
            case 3101:
            case 3102:
            case 800:
            case 1001:
                if (Instance != null)
                {
                    Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, message, () => ResetScene(), null); // 서버에 요청한 결과가 실패함. 확인 버튼 클릭 시 화면 갱신
                }
                else
                {
                    ResetScene();
                }
                break;
            default:
                Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "GENERAL_ERROR2", () => ResetScene(), null); // 정의되지 않은 에러코드
                break;
        }
    }


    /// <summary>
    /// Shows the exception message as an alert; confirming goes to main.
    /// </summary>
    public static void ProcessException(Exception e)
    {
        ShowAlert(e.Message, () =>
        {
            if (Instance != null)
            {
                Instance.GoToScene("main");
            }
        });
    }




	void Awake()
	{
		// Seeded so that a resume without a recorded pause measures from when the scene woke.
		pauseTime = DateTime.Now;
        Initialize3DBackground();
	}


	DateTime pauseTime;
	/// <summary>
	/// On resume, a pause of 100 minutes or more sends the player to login with "game". A pause of
	/// 10 minutes or more outside login starts the CheckSID request instead.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			pauseTime = DateTime.Now;
		}
		else
		{
			TimeSpan diff = DateTime.Now - pauseTime;

			if (diff.TotalMinutes >= 100)
			{
				GoToScene("login", "game");
			}
			else if (diff.TotalMinutes >= 10 && Application.loadedLevelName != "login")
			{
                StartCoroutine(ApiRequestFactory.CheckSID().Send(null, null, null));
			}
		}
	}
    
	/// <summary>
	/// Asks first with an OK/Cancel popup for the money type. OK opens the matching shop popup and
	/// passes okAction and cancelAction on to it; Cancel runs cancelAction.
	/// </summary>
	public void PopupChargeMoney(MoneyType type, Action okAction = null, Action cancelAction = null)
	{
		switch (type)
		{
		case MoneyType.NEP:
			Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "POPUP_LACK_OF_NEP", () => Popup<NepPopup>("NepPopup").ShopPopup(null, okAction, cancelAction), cancelAction);
			break;
		case MoneyType.TUNE:
			Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "POPUP_LACK_OF_TUNE", () => Popup<MoneyPopup>("TunePopup").ShopPopup(null, okAction, cancelAction), cancelAction);
			break;
		case MoneyType.ESSENCE:
			Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "POPUP_LACK_OF_ESSENCE", () => Popup<MoneyPopup>("EssencePopup").ShopPopup(null, okAction, cancelAction), cancelAction);
			break;
		}
	}
    
	/// <summary>
	/// ForceHide is used for hiding; nothing happens when no LoadingPopup can be found.
	/// </summary>
	public void LoadingIndicator(bool show = true)
	{
		CommonPopup popup = Popup("LoadingPopup");
		
		if (popup != null)
		{
			if (show)
			{
				popup.Show();
			}
			else
			{
				popup.ForceHide();
			}
		}
	}


	/// <summary>
	/// Starts or stops the OS activity indicator in the small style, then yields once so callers
	/// can wait on it.
	/// </summary>
	public IEnumerator OSActivityIndicator(bool show = true)
	{
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);

		if (show)
		{
			Handheld.StartActivityIndicator();
		}
		else
		{
			Handheld.StopActivityIndicator();
		}

		yield return new WaitForSeconds(0f);
	}




	#region DEBUG
	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	void LogHandler( string condition, string stackTrace, LogType type )
	{
	}

	static bool debugMode = false;
	static List<string> debugString = new List<string>();

	GUIStyle style = null;

	void OnGUI()
	{
		// NOTE: 모든 panel 이 send mouse events 비활성화일 때
		// NGUI 내부 에러를 막기위해 더미 TextArea 하나 만들어 둠
		GUI.TextArea( new Rect(-3, -3, 1, 1), string.Empty );

		// style
		if(style == null) {
			// Built once on the first OnGUI call and reused after that.
			style = new GUIStyle("box") {
				fontSize = 20,
				wordWrap = true,
				alignment = TextAnchor.UpperLeft
			};
			style.normal.textColor = Color.white;
		}

		if (debugMode)
		{
		}

		if (imageTutorial != null)
		{
			// The black backdrop and the help image share the fading alpha clamped to 0–1. The
			// image is scaled to fill its letterboxed or pillarboxed rect and cropped.
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Mathf.Clamp01(splashAlpha));
			GUI.DrawTexture(imageTutorialPosition, imageTutorialBlank, ScaleMode.StretchToFill, false);
			GUI.DrawTexture(imageTutorialImagePosition, imageTutorial, ScaleMode.ScaleAndCrop, false);
		}

		if (closeImageTutorial)
		{
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
			GUI.DrawTexture(imageTutorialPosition, imageTutorialBlank, ScaleMode.StretchToFill, false);
			closeImageTutorial = false;
		}
	}
	
	#endregion




    /// <summary>
    /// A coroutine cannot start on an inactive object, so background setup is skipped there.
    /// </summary>
    void Initialize3DBackground()
    {
        if (gameObject.activeSelf)
        {
            StartCoroutine(InitializeBackground());
        }
    }


    GameObject GetCommonBackground()
    {
        GameObject go = GameObject.Find("Common3DBackground");
        return go;
    }


    /// <summary>
    /// Waits one frame first, so the scene's objects exist before the UI roots are looked up by
    /// name.
    /// </summary>
    IEnumerator InitializeBackground()
    {
        yield return null;

        // Common-background scenes reuse the persistent object kept by LoadScene, reparenting it
        // under the 3D UI root, or load it from the "background3" bundle. Other scenes get their
        // own image through InitializeBackgroundImage.
        if (commonBackgroundScenes.Contains(Application.loadedLevelName.ToLower()))
        {
			GameObject bg = GetCommonBackground();
            if (bg == null)
            {
                var bundle = AssetBundleManager.getAssetBundle("background3", true);
                if (bundle != null)
                {
                    GameObject go = bundle.Load("Common3DBackground", typeof(GameObject)) as GameObject;
                    GameObject parent = GameObject.Find("UI Root (3D)");
                    if (go != null && parent != null)
                    {
                        bg = NGUITools.AddChild(parent, go);
                        bg.name = "Common3DBackground";
                        bg.SetActive(true);
                    }

                    bundle.Unload(false);
                }
            }
            else
            {
                GameObject parent = GameObject.Find("UI Root (3D)");
                if (parent != null)
                {
                    bg.transform.parent = parent.transform;
                }
            }
        }
        else
        {
            switch (Application.loadedLevelName.ToLower())
            {
                case "mix":
                    InitializeBackgroundImage("MixMonsterBG", "UI Root (2D)/Camera/Anchor/Background");
                    break;
                case "grow":
                    InitializeBackgroundImage("GrowMonsterBG", "UI Root (2D)/Camera/Anchor/Background");
                    break;
                case "upgrade":
                    InitializeBackgroundImage("UpgradeMonsterBG", "UI Root (2D)/Camera/Anchor/Background");
                    break;
                case "monsterbook":
                    InitializeBackgroundImage("MonsterBookBg", "UI Root (2D)/Camera/Anchor/Background");
                    break;
                case "shop":
                    InitializeBackgroundImage("PanelBackground", "UI Root (2D)/Camera/Anchor/Background");
                    break;
                case "cutscene0":
                    InitializeBackgroundImage("cutSceneIntro", "UI Root (2D)/Camera/Anchor", "cutscene");
                    break;
				default:
					break;
            }
        }
    }


    /// <summary>
    /// Adds the named prefab from the bundle under the object found at parentName. Nothing is added
    /// if the bundle, prefab or parent is missing.
    /// </summary>
    void InitializeBackgroundImage(string prefabName, string parentName, string bundleName = "background2")
    {
        var bundle = AssetBundleManager.getAssetBundle(bundleName, true);
        if (bundle != null)
        {
            GameObject go = bundle.Load(prefabName, typeof(GameObject)) as GameObject;
            GameObject parent = GameObject.Find(parentName);
            if (go != null && parent != null)
            {
                GameObject obj = NGUITools.AddChild(parent, go);
                obj.SetActive(true);
            }

            bundle.Unload(false);
        }
    }


    /// <summary>
    /// Moves the header along z only; ResetHeaderPosition puts it back at 0.
    /// </summary>
    public void BringHeaderFront(float z)
    {
        if (HeaderPanel != null)    {
            Vector3 localPosition = HeaderPanel.transform.localPosition;
            localPosition.z = z;
            HeaderPanel.transform.localPosition = localPosition;
        }
    }


    public void ResetHeaderPosition()
    {
        if (HeaderPanel != null) {
            Vector3 localPosition = HeaderPanel.transform.localPosition;
            localPosition.z = 0f;
            HeaderPanel.transform.localPosition = localPosition;
        }
    }

	public void ChangeHeaderOption(CommonHeader.HeaderOptions option)
	{
		if (HeaderPanel != null) {
			HeaderPanel.Options = option;
		}
	}


    /// <summary>
    /// Does nothing unless a package name is set. The flag chooses which of the two store links is
    /// opened.
    /// </summary>
    public void OpenMarketLink()
    {
        if (!string.IsNullOrEmpty(Constant.packageName))
        {
            if (Constant.naver_appstore_installed)
            {
                Application.OpenURL(Constant.MARKET_LINK2);
            }
            else
            {
                Application.OpenURL(Constant.MARKET_LINK1);
            }
        }
    }
}
