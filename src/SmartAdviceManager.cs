/*
 * Chooses at most one advice per check and displays it. The constructor fills an ordered list of
 * SmartAdvice entries, each pairing a scene name, a check point, a button type and condition
 * lambdas over player, inventory, combat, combat history or stage data. The public CheckAdviceOn*
 * methods pass a check point, and optionally a combat result or stage start parameter, to
 * CheckAdvice. CheckAdvice scans the list in order, returns the first entry whose CheckCondition
 * succeeds and stores the time in PlayerPrefs. ShowAdvice then sends that entry to a tutorial
 * panel, a product popup or a shared advice object, whose close callbacks lead to
 * onCloseSmartAdvice.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Util;

public class SmartAdviceManager : MonoBehaviour {
    public SceneManager sceneManager;

    /// <summary>
    /// Created from the popup asset bundle by the first advice that is neither id 9 nor a product,
    /// then reused for later ones; as a public field it can also be assigned in the inspector.
    /// </summary>
    public SmartAdviceGameObject adviceObject;
    /// <summary>
    /// Fetched from SceneManager.Instance on the first product advice when not already set, then
    /// reused.
    /// </summary>
    public SpecialChangePopup specialPopup;

    /// <summary>
    /// Raised with the advice that was displayed, through the close callback wired into whichever
    /// view showed it; may stay null.
    /// </summary>
    public Action<SmartAdvice> onCloseSmartAdvice;

    /// <summary>
    /// Order is priority: CheckAdvice returns the first matching entry, so an earlier entry wins
    /// over a later one that also matches.
    /// </summary>
    private List<SmartAdvice> smartAdviceList;

    private bool specialFlag;

    /// <summary>
    /// Builds the list once per instance, in priority order. Condition lambdas read data only when
    /// they run, so nothing here depends on the player at construction time.
    /// </summary>
    public SmartAdviceManager() {
        List<SmartAdvice> list = new List<SmartAdvice>();

        // Placed first, so it is tried before entries 2, 20 and 23, which share the main and ENTER
        // arguments; its lambda passes from level 7 up.
        list.Add(new SmartAdvice(1002, string.Empty, "main", CheckPoint.ENTER, ButtonType.NONE, "", "",
            null, new ICondition[] {new PlayerCondition(p => {
                return p.level >= 7;
            })}));

        // Both combat flags must hold in the lambda, and the player lambda passes only for levels
        // below 11.
        list.Add(new SmartAdvice(48, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.MOVE_TO_SCENE, "deck", string.Empty,
            null, new ICondition[] { new PlayerCondition(p => { return p.level < 11; }),
                new CombatCondition(c => { return  c.levelUp && c.maxCostIncrease; })}));

        list.Add(new SmartAdvice(102, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.SEND_PARAMETER, "", "", "continue",
            new ICondition[] { new CombatCondition(c => { return !c.IsWinning(); }) }, 0, false));
        list.Add(new SmartAdvice(44, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.MOVE_TO_SCENE, "deck", string.Empty,
            null, new ICondition[] { new CombatCondition(c => { return c.IsWinning() && c.stageNum == 1 && c.themeNum == 1 && !c.hard; }) }, 0, false));
        // Level range is inclusive: levels 3 through 6 pass, together with at least six monsters
        // and a combat deck that is not full.
        list.Add(new SmartAdvice(1, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.MOVE_TO_SCENE, "stage deck", string.Empty,
            null, new ICondition[] { new PlayerCondition(p => { return p.level >= 3 && p.level <= 6; }),
                new InventoryCondition(i => { return i.monsters.Count >= 6 &&  !i.isFullCombatDeck; }),
                new CombatCondition(c => { return !c.IsWinning(); }) }));
        // Passes when at least one free monster has the WORKER type.
        list.Add(new SmartAdvice(2, string.Empty, "main", CheckPoint.ENTER, ButtonType.MOVE_TO_SCENE, "yard", string.Empty,
                null, new ICondition[] { new PlayerCondition(p => { return p.level >= 3 && p.level <= 6; }),
                    new InventoryCondition(i => { return i.monsters.FindAll(m => { return m.isFreeMonster && m.monsterType == MonsterType.WORKER; }).Count > 0; })}));

        // monsterGrade is cast to int, so monsters with a grade value of 4 or lower count when
        // they are also upgradable; a full combat deck is required as well.
        list.Add(new SmartAdvice(3, string.Empty, "deck", CheckPoint.LEAVE, ButtonType.MOVE_TO_SCENE, "upgrade", string.Empty,
                null, new ICondition[] { new PlayerCondition(p => { return p.level >= 5; }),
                    new InventoryCondition(i => { return i.isFullCombatDeck && 
                        i.monsters.FindAll(m => { return (int)m.monsterGrade <= 4 && m.upgradable; }).Count > 0; }) }, 5));

        list.Add(new SmartAdvice(4, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.MOVE_TO_SCENE, "grow", string.Empty,
                null, new ICondition[] { new PlayerCondition(p => { return p.level >= 4; }), new CombatCondition(c => { return c.IsWinning(); })}, 5));
        // Requires a loss after at least one retry.
        list.Add(new SmartAdvice(5, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.MOVE_TO_SCENE, "gacha", string.Empty,
            null, new ICondition[] { new PlayerCondition(p => { return p.level >= 5; }), new CombatCondition(c => { return (!c.IsWinning() && c.GetRetryCount() >= 1); }) }, 5));
        list.Add(new SmartAdvice(6, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.NONE, "", "", null,
            new ICondition[] { new PlayerCondition(p => { return p.level >= 20; }), new CombatCondition(c => { return !c.IsWinning(); }) }, 5));

        list.Add(new SmartAdvice(7, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.NONE, "", "", null,
            new ICondition[] {  new CombatCondition(c => { return c.themeNum == 2 && c.stageNum == 1 && !c.hard; }) }));
        // Checks stage for null before reading it. ShowAdvice handles id 9 apart from every other
        // entry and opens a tutorial panel instead of the advice object.
        list.Add(new SmartAdvice(9, string.Empty, "stage", CheckPoint.LEAVE, ButtonType.NONE, "", "", null,
            new ICondition[] {  new StageCondition(s => { return s.stage != null && s.stage.themeNum == 2 && s.stage.stageNum == 1 && !s.hard;  }) }));
        list.Add(new SmartAdvice(10, string.Empty, "inventory", CheckPoint.ENTER, ButtonType.MOVE_TO_SCENE, "mix", string.Empty, null,
            new ICondition[] { new InventoryCondition(i => { return i.monsters.FindAll(m => { return m.mixable; }).Count >= 2; }) }));
        // Passes once gacha points reach or exceed the maximum.
        list.Add(new SmartAdvice(11, string.Empty, "yard", CheckPoint.ENTER, ButtonType.MOVE_TO_SCENE, "gacha", string.Empty, "cheap",
            new ICondition[] { new PlayerCondition(p => { return p.gatcharPoint >= p.maxGatcharPoint; }) }));
        // Rarity is cast to int; the lambda passes only when no monster has a rarity value of 4 or
        // more, which includes an empty inventory.
        list.Add(new SmartAdvice(12, string.Empty, "gacha", CheckPoint.ENTER, ButtonType.SEND_PARAMETER, "", "", "nep",
            new ICondition[] { new PlayerCondition(p => { return p.level >= 20; }),
                new InventoryCondition(i => { return i.monsters.FindAll(m => { return (int)m.rarity >= 4; }).Count <= 0; }) }));
        list.Add(new SmartAdvice(13, string.Empty, "upgrade", CheckPoint.ENTER, ButtonType.SEND_PARAMETER, "", "", "switchPremium",
            new ICondition[] { new PlayerCondition(p => { return p.level >= 20; }), new InventoryCondition((i) => {
                // ret starts true and flips to false once any free upgradable monster has another
                // free monster with the same monsterNum but a different playerMonsterNum. Example:
                // free upgradable A (monsterNum 7, playerMonsterNum 1) plus free B (monsterNum 7,
                // playerMonsterNum 2) gives false; A alone gives true.
                bool ret = true;
                List<Monster> upgradables = i.monsters.FindAll(m => { return m.upgradable && m.isFreeMonster; });
                // With no free upgradable monster the advice is refused outright.
                if(upgradables.Count <= 0) {
                    return false;
                }
                upgradables.ForEach(upm => {
                    if(ret && i.monsters.FindAll(im => { return im.isFreeMonster && im.monsterNum == upm.monsterNum && im.playerMonsterNum != upm.playerMonsterNum; }).Count > 0) {
                        ret = false;
                    }
                });
                Debug.Log("upgradableMonsters " + ret.ToString());
                return ret;
            }) }));

        list.Add(new SmartAdvice(18, string.Empty, "inventory", CheckPoint.ENTER, ButtonType.SEND_PARAMETER, "", "", "extendSlot",
                        new ICondition[] { new InventoryCondition(i => {
                            Player player = SessionUtil.FindPlayer();
                            // Free slots are inventorySlot minus monster count. With 100 slots and
                            // 97 monsters there are 3 free: this entry (at most 3) and entry 19
                            // (at most 4) pass, entry 20 (at most 0) does not. Players with 290
                            // slots or more are excluded, and a null player fails.
                            return player != null && player.inventorySlot < 290 &&  player.inventorySlot - i.monsters.Count <= 3;
                        })}, 5));

        // Carries explicit text keys and the EXPERT_SMART_ADVICE button type, and allows one more
        // free slot than entry 18.
        list.Add(new SmartAdvice(19, "ADVICE_ID_18", "stage", CheckPoint.ENTER, ButtonType.EXPERT_SMART_ADVICE, "", "ADVICE_ID_18_BUTTON", "extendSlot",
                        new ICondition[] { new InventoryCondition(i => {
                            Player player = SessionUtil.FindPlayer();
                            return player != null && player.inventorySlot < 290 &&  player.inventorySlot - i.monsters.Count <= 4;
                        })},5));
        list.Add(new SmartAdvice(20, string.Empty, "main", CheckPoint.ENTER, ButtonType.SEND_PARAMETER, "", "", "extendSlot",
                        new ICondition[] { new InventoryCondition(i => {
                            Player player = SessionUtil.FindPlayer();
                            return player != null && player.inventorySlot < 290 &&  player.inventorySlot - i.monsters.Count <= 0;
                        }) }, 5));

        // Needs tier-up to be enabled at a level divisible by 10: level 20 passes, level 25 does
        // not.
        list.Add(new SmartAdvice(21, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.MOVE_TO_SCENE, "myinfo", string.Empty, null,
            new ICondition[] { new PlayerCondition(p => { return p.tierUpEnable && p.level%10 == 0;}) }));
        // Uses RESERVED_1, which only CheckAdviceOnAny can pass, since the other public methods
        // pass ENTER or LEAVE.
        list.Add(new SmartAdvice(22, string.Empty , "theme", CheckPoint.RESERVED_1, ButtonType.MOVE_TO_SCENE, "myinfo", string.Empty, null,
            new ICondition[] { new PlayerCondition(p => { return p.tierUpEnable; }) }, 5));
        list.Add(new SmartAdvice(23, string.Empty, "main", CheckPoint.ENTER, ButtonType.MOVE_TO_SCENE, "myinfo", string.Empty, null,
            new ICondition[] { new PlayerCondition(p => { return p.tierUpEnable; }) }));

        // Win and loss offers compare counts with exact equality, so each fires only when the
        // history count is exactly 5, 10 or 20, not beyond it.
        list.Add(new SmartAdvice(24, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] { new CombatCondition(c => { return c.IsWinning(); }),
            new CombatHistoryCondition(c => { return c.WinCount() == 5; }) }, 5));
        list.Add(new SmartAdvice(25, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] { new CombatCondition(c => { return c.IsWinning(); }),
            new CombatHistoryCondition(c => { return c.WinCount() == 10; }) }, 5));
        list.Add(new SmartAdvice(26, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] { new CombatCondition(c => { return c.IsWinning(); }),
            new CombatHistoryCondition(c => { return c.WinCount() == 20; }) }, 5));

        list.Add(new SmartAdvice(27, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] { new CombatCondition(c => { return !c.IsWinning(); }),
            new CombatHistoryCondition(c => { return c.LoseCount() == 5; }) }, 5));
        list.Add(new SmartAdvice(28, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] { new CombatCondition(c => { return !c.IsWinning(); }),
            new CombatHistoryCondition(c => { return c.LoseCount() == 10; }) }, 5));
        list.Add(new SmartAdvice(29, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] { new CombatCondition(c => { return !c.IsWinning(); }),
            new CombatHistoryCondition(c => { return c.LoseCount() == 20; }) }, 5));

        // Passes only when WithoutBaitCount() is exactly 5, 10 or 20 across these three entries.
        list.Add(new SmartAdvice(32, string.Empty, "stage", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] {
            new CombatHistoryCondition(c => { return c.WithoutBaitCount() == 5; })
        }, 5));
        list.Add(new SmartAdvice(33, string.Empty, "stage", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] {
            new CombatHistoryCondition(c => { return c.WithoutBaitCount() == 10; })
        }, 5));
        list.Add(new SmartAdvice(34, string.Empty, "stage", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] {
            new CombatHistoryCondition(c => { return c.WithoutBaitCount() == 20; })
        }, 5));
        list.Add(new SmartAdvice(35, string.Empty, "stage", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] {
            new CombatHistoryCondition(c => { return c.Count() == 10; })
        }, 5));
        list.Add(new SmartAdvice(36, string.Empty, "stage", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null, new ICondition[] {
            new CombatHistoryCondition(c => { return c.Count() == 20; })
        }, 5));
        
        // These entries compare inventorySlot exactly, so only slot totals of 60, 100 and 160
        // trigger an offer, and their check point is reached through CheckAdviceOnAny.
        list.Add(new SmartAdvice(37, string.Empty, string.Empty, CheckPoint.COMPLETE_EXPAND_SLOT, ButtonType.PRODUCT, string.Empty, string.Empty, null,
            new ICondition[] {
                new PlayerCondition(p => { return p.inventorySlot == 60; })
        }, 5));
        list.Add(new SmartAdvice(38, string.Empty, string.Empty, CheckPoint.COMPLETE_EXPAND_SLOT, ButtonType.PRODUCT, string.Empty, string.Empty, null,
            new ICondition[] {
                new PlayerCondition(p => { return p.inventorySlot == 100; })
        }, 5));
        list.Add(new SmartAdvice(39, string.Empty, string.Empty, CheckPoint.COMPLETE_EXPAND_SLOT, ButtonType.PRODUCT, string.Empty, string.Empty, null,
            new ICondition[] {
                new PlayerCondition(p => { return p.inventorySlot == 160; })
        }, 5));
        list.Add(new SmartAdvice(40, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.NONE, string.Empty, string.Empty, null,
            new ICondition[] {
                 new CombatHistoryCondition(c => { return c.noTargetMonster >= 2; })
        }));

        list.Add(new SmartAdvice(41, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.MOVE_TO_SCENE, "dailyMission", string.Empty, null,
            new ICondition[] {
                new PlayerCondition(p => { return p.level == 5; })
        }));

        // The lambda always returns true, so player data never holds this entry back; the same
        // holds for entries 45 and 47.
        list.Add(new SmartAdvice(42, string.Empty, "stage", CheckPoint.RESERVED_4, ButtonType.NONE, string.Empty, string.Empty, null,
            new ICondition[] {
                new PlayerCondition(p => { return true; })
        }));

        list.Add(new SmartAdvice(43, string.Empty, "ingame", CheckPoint.LEAVE, ButtonType.MOVE_TO_SCENE, "grow", string.Empty, null,
            new ICondition[] {
                 new CombatHistoryCondition(c => { return c.LoseCount() >= 3; })
        }, 5));

        list.Add(new SmartAdvice(45, string.Empty, "yard", CheckPoint.RESERVED_4, ButtonType.NONE, string.Empty, string.Empty, null,
            new ICondition[] {
                new PlayerCondition(p => { return true; })
        }));

        list.Add(new SmartAdvice(46, string.Empty, "stage", CheckPoint.ENTER, ButtonType.MOVE_TO_SCENE, "monsterBook", string.Empty, null,
            new ICondition[] {
                 new InventoryCondition(i => {return i.monsters.Count >= 10;})
        }));

        list.Add(new SmartAdvice(47, string.Empty, "ingame", CheckPoint.RESERVED_5, ButtonType.NONE, string.Empty, string.Empty, null,
            new ICondition[] {
                new PlayerCondition(p => { return true; })
        }));

        // Guards against a null monster list, then looks for any monster whose monsterNum lies in
        // the inclusive range 135 to 154.
        list.Add(new SmartAdvice(1003, string.Empty, string.Empty, CheckPoint.RESERVED_7, ButtonType.NONE, string.Empty, string.Empty, null,
            new ICondition[] {
                 new InventoryCondition(i => {return i.monsters != null && i.monsters.FindAll(m => {return m.monsterNum >= 135 && m.monsterNum <= 154;}).Count > 0;})
        }));

        // Placed last, so it is tried only after every earlier entry has failed.
        list.Add(new SmartAdvice(1100, string.Empty, "stage", CheckPoint.LEAVE, ButtonType.PRODUCT, string.Empty, string.Empty, null,
            new ICondition[] {
                 new CombatHistoryCondition(c => { return c.Count() == 7; })
        }, 5));
        

        smartAdviceList = list;
    }

    /// <summary>
    /// Uses ENTER with no combat or stage data and returns whatever ShowAdvice reports, which is
    /// false when nothing matched.
    /// </summary>
    public bool CheckAdviceOnEnter() {
       return ShowAdvice(CheckAdvice(CheckPoint.ENTER));
    }

    /// <summary>
    /// Shares LEAVE with CheckAdviceOnCombatResult; only the supplied data differs, a stage start
    /// parameter here and a combat result there.
    /// </summary>
    public bool CheckAdviceOnLeave(StageStartParam param) {
        return ShowAdvice(CheckAdvice(CheckPoint.LEAVE, null, param));
    }

    public bool CheckAdviceOnCombatResult(CombatResult result) {
        return ShowAdvice(CheckAdvice(CheckPoint.LEAVE, result));
    }

    /// <summary>
    /// The only entry point for check points such as RESERVED_* or COMPLETE_EXPAND_SLOT.
    /// </summary>
    public bool CheckAdviceOnAny(CheckPoint point) {
        return ShowAdvice(CheckAdvice(point));
    }

    private bool ShowAdvice(SmartAdvice advice) {
        // Without sceneManager a matched advice is not shown, although CheckAdvice has already
        // stored its time stamp.
        if (advice == null || sceneManager == null) {
            return false;
        }

        // Id 9 ignores the button type and builds its own panel from the tutorial bundle; each
        // missing piece along the way returns false.
        if (advice.id == 9) {
            var bundle = AssetBundleManager.getAssetBundle("tutorial", true);
            if (bundle == null) {
                return false;
            }
            var prefab = bundle.Load("SpecialPadHelpPanel", typeof(GameObject)) as GameObject;
            if (prefab == null) {
                return false;
            }
            var panel = NGUITools.AddChild(gameObject, prefab);
            if(panel == null) {
                return false;
            }
            // Keeps x and y from the instantiated child and overrides only the local z.
            var pos = panel.transform.localPosition;
            pos.z = -400.0f;
            panel.transform.localPosition = pos;
            panel.SetActive(true);

            var specialPadTutorial = panel.GetComponent<SpecialPadTutorial>();
            if(specialPadTutorial == null) {
                return false;
            }
            // Closing destroys the panel instance first, then notifies listeners with the advice.
            specialPadTutorial.closeAction = () => {
                Destroy(panel);
                OnCloseGameObject(advice);
            };

            // Unload(false) releases the bundle but keeps the instantiated panel and the assets it
            // already loaded.
            bundle.Unload(false);
            return true;
        }
        else if (advice.buttonType == ButtonType.PRODUCT) {
            // Looked up only while no popup is held; later product advices reuse it.
            if (specialPopup == null && SceneManager.Instance != null) {
                specialPopup = SceneManager.Instance.Popup<SpecialChangePopup>("SpecialChancePopup");
            }

            if (specialPopup != null) {
                // Wired before ShowProduct so the popup has the advice and the callback when it
                // opens.
                specialPopup.sceneManager = this.sceneManager;
                specialPopup.onCloseGameObject = this.OnCloseGameObject;
                specialPopup.smartAdvice = advice;
                specialPopup.ShowProduct();
            }
        } else {
            // Created on first use under this object and kept, so later advices only overwrite its
            // advice and callbacks.
            if (adviceObject == null) {
                var bundle = AssetBundleManager.getAssetBundle("popup", true);
                adviceObject = NGUITools.AddChild(gameObject, bundle.Load("SmartAdviceGameObject", typeof(GameObject)) as GameObject).GetComponent<SmartAdviceGameObject>();
            }
            adviceObject.sceneManager = this.sceneManager;
            adviceObject.onCloseGameObject = this.OnCloseGameObject;
            adviceObject.smartAdvice = advice;
            adviceObject.ShowAdvice();
        }

        return true;
    }

    private void OnCloseGameObject(SmartAdvice a) {
        // The null check lets the manager run with no listener attached.
        if (onCloseSmartAdvice != null) {
            onCloseSmartAdvice(a);
        }
    }

    /// <summary>
    /// Returns the first entry in list order that is not in the player's removed list and whose
    /// conditions pass. Returns null when the player is missing, the tutorial is incomplete, a time
    /// window is open or nothing matches.
    /// </summary>
    private SmartAdvice CheckAdvice(CheckPoint checkPoint, CombatResult result = null, StageStartParam param = null) {
        const string KEY_SMART_ADVICE_TIME_LAP = "smart-advice-limit";
        // Time of the last chosen advice; the default "0" means no advice was stored yet, so no
        // time window blocks the first check.
        var prevTime = System.Convert.ToInt64(PlayerPrefs.GetString(KEY_SMART_ADVICE_TIME_LAP, "0"));
        var sceneName = Application.loadedLevelName;
        var player = SessionUtil.FindPlayer();

        if(player == null) {
            return null;
        }

        if(player.tutorialStatus != TutorialStatus.COMPLETE) {
            return null;
        }

        foreach (var advice in smartAdviceList) {
            if (player.playerRemoveAdvices != null &&
                player.playerRemoveAdvices.Contains(advice.id)) {
                continue;
            }

            // A time-limited entry reached while its window is still open ends the whole scan, not
            // just this entry. With limit 5 the window is prevTime plus 300 timestamp units, and
            // later entries, even unlimited ones, are not tried.
            if (advice.timeLimit > 0 && prevTime + (advice.timeLimit * 60) >
                FunctionUtil.DateTimeToJavaTimeStamp(DateTime.Now)) {
                Debug.Log("SmartAdvice time limit");
                return null;
            }

            var success = advice.CheckCondition(sceneName, checkPoint, result, param);
            if (success) {
                // Stores the current time so time-limited entries are held back on later checks.
                PlayerPrefs.SetString(KEY_SMART_ADVICE_TIME_LAP, FunctionUtil.DateTimeToJavaTimeStamp(DateTime.Now).ToString());
                PlayerPrefs.Save();
                Debug.Log(string.Format("SAS; {0}: {1}", advice.id, success));
                return advice;
            }
        }

        return null;
    }
}
