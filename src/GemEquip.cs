/*
 * Lets the player stage gem changes on a working copy of a monster and then commit them to the
 * server. Initialize clones the target monster. Gems chosen in the inventory reach EquipGem
 * through OnSelectSourceGem, and clicks on a slot reach RemoveGem; both edit only the copy and
 * move temporary counts between slot and inventory objects. After each change, UpdateButtons
 * compares the copy with the original slot by slot, prices the removals and picks which action
 * button to show. Confirming calls UpdateButtons(true), which checks funds and runs
 * PerformApiRequest to send the changes in sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;
using UnityEngine;

public class GemEquip : MonoBehaviour
{
    /// <summary>
    /// Arguments for one server call: the slot (1 to 3), the monster's player number and the gem's
    /// player number.
    /// </summary>
    private class GemInstallApiInfo
    {
        public int slotNo;
        public long playerMonsterNum;
        public long playerGemNum;
    }

    #region Member values

    // Unity properties.
    public UILabel[] essencePriceLabels;
    public UILabel[] nepPriceLabels;

    public UIImageButton buttonRollback;
    public UIImageButton buttonFree;
    public UIImageButton buttonEssence;
    public UIImageButton buttonNep;
    public UIImageButton buttonEssenceNep;
    public GameObject child;
    public MonsterItem monsterItem;
    public GameObject gemObjectPrefab;
    public AudioClip gemEquipAudioClip;
    public AudioClip gemUnequipAudioClip;
    public GemObject gemSlot1;
    public GemObject gemSlot2;
    public GemObject gemSlot3;
    public GemInventory gemInventory;

    // Instance values.
    private Monster originalMonster;
    /// <summary>
    /// Working copy edited by equip and remove; originalMonster keeps the state used for comparison
    /// and for rollback.
    /// </summary>
    private Monster monster;
    [HideInInspector] public Action<bool> OnChangeMonster;

    /// <summary>
    /// While false, the next OnSelectSourceGem call is consumed and sets it to true;
    /// PerformApiRequest sets it back to false after its requests finish.
    /// </summary>
    private bool ignoreFirstGem;
    private int countApiRequest = 0;

    #endregion

    #region UI control

    /// <summary>
    /// Wires the slot and portrait handlers and clones the target so edits stay off the original.
    /// It then prices the unchanged state, which leaves rollback and every action button disabled
    /// and shows the free button.
    /// </summary>
    public void Initialize(Monster targetMonster)
    {
        monsterItem.ClickAction = OnClickMonsterItem;

        gemSlot1.OnClick = OnClickGem1;
        gemSlot2.OnClick = OnClickGem2;
        gemSlot3.OnClick = OnClickGem3;

        monster = (Monster)targetMonster.Clone();
        originalMonster = targetMonster;
        monsterItem.Monster = monster;

        UpdateButtons();

        child.SetActive(true);
    }

    private void OnClickMonsterItem(MonsterItem item)
    {
        if (OnChangeMonster != null)
            OnChangeMonster(false);
    }

    public void Hide()
    {
        child.SetActive(false);
    }

    #endregion

    #region Equip and unequip

    public void OnSelectSourceGem(GemObject gemObject)
    {
        if (!ignoreFirstGem)
        {
            ignoreFirstGem = true;
            return;
        }

        Gem gem = gemObject.Gem;

        if (gem == null)
            return;

        // The slot follows the gem type: HP_ATK goes to slot 1 and CRIT to slot 2. Any of the four
        // skill types goes to slot 3, but only if the monster has that skill slot. Other types are
        // ignored.
        switch (gem.slotType)
        {
            case GemSlotType.HP_ATK:
                EquipGem(gemObject, gemSlot1, 1);
                break;
            case GemSlotType.CRIT:
                EquipGem(gemObject, gemSlot2, 2);
                break;
            case GemSlotType.SKILL1:
            case GemSlotType.SKILL2:
            case GemSlotType.SKILL3:
            case GemSlotType.SKILL4:
                if (monster.HasSkillSlot(gem.slotType))
                {
                    EquipGem(gemObject, gemSlot3, 3);
                }
                break;
        }
    }

    private void EquipGem(GemObject source, GemObject tartgetSlot, int slotNo)
    {
        Gem previousGem = null;
        switch (slotNo)
        {
            case 1:
                previousGem = monster.GetFirstGem();
                break;
            case 2:
                previousGem = monster.GetSecondGem();
                break;
            case 3:
                previousGem = monster.GetSkillGem();
                break;
        }

        // 同じジェムを装着しようとした場合は処理を抜ける
        if (
            previousGem != null && previousGem.gemNum == source.Gem.gemNum &&
            previousGem.gemLevel == source.Gem.gemLevel
        )
        {
            return;
        }

        // The flying copy is parented to the slot but placed at the source's world position, so
        // the spring at the end animates it from the inventory to the slot.
        GameObject gameObject = NGUITools.AddChild(tartgetSlot.gameObject, gemObjectPrefab);
        gameObject.transform.position = source.transform.position;

        GemObject gemObject = gameObject.GetComponent<GemObject>();
        if (gemObject == null)
            return;

        gemObject.SetGem(source.Gem, false);

        // Resolves the gem by number and level in the inventory. If none is found, the source gem
        // is used only when its player gem number is positive; otherwise nothing is staged.
        Gem gem = InventoryData.Inventory.FindAGem(source.Gem.gemNum, source.Gem.gemLevel);

        if (gem == null && source.Gem.playerGemNum > 0)
        {
            gem = source.Gem;
        }

        if (gem == null)
            return;

        switch (slotNo)
        {
            case 1:
                // Each case writes the new player gem number and nulls the matching underscore
                // field; RemoveGem does the same with 0.
                monster._gemFirst = null;
                monster.gemFirst = gem.playerGemNum;
                break;
            case 2:
                monster._gemSecond = null;
                monster.gemSecond = gem.playerGemNum;
                break;
            case 3:
                monster._gemSkill = null;
                monster.gemSkill = gem.playerGemNum;
                if (monster.combatSkill != null)
                    monster.combatSkill.gem = null;
                break;
        }

        // The previous occupant must be returned before Parent is overwritten, because
        // RemoveGemFromSlot uses the old Parent to give its count back.
        RemoveGemFromSlot(tartgetSlot);

        tartgetSlot.Parent = source;
        // Marks one unit of the source as in use; RemoveGemFromSlot adds it back with +1.
        source.TemporaryDeltaAmount(-1);

        tartgetSlot.Gem = gem;

        monsterItem.Monster._gemEquipedStat = null;
        monsterItem.Monster = monster;

        if (monster.combatSkill != null)
            monster.combatSkill.gem = null;

        UpdateButtons();

        // The equip sound plays 0.3 s later; Invoke finds PlayEquipSound by name, so renaming that
        // method silences it.
        Invoke("PlayEquipSound", 0.3f);

        // Springs the flying copy to the slot's origin with strength 10 and destroys it on
        // arrival; the slot already shows the gem.
        SpringPosition spring = SpringPosition.Begin(gameObject, Vector3.zero, 10);
        spring.onFinished = delegate(SpringPosition tempSpring) {
                                                             Destroy(gameObject);
                                                         };
    }

    private void PlayEquipSound()
    {
        if (gemEquipAudioClip != null)
        {
            NGUITools.PlaySound(gemEquipAudioClip);
        }
    }

    private void OnClickGem1(GemObject gem)
    {
        RemoveGem(gem, 1);
    }

    private void OnClickGem2(GemObject gem)
    {
        RemoveGem(gem, 2);
    }

    private void OnClickGem3(GemObject gem)
    {
        RemoveGem(gem, 3);
    }

    /// <summary>
    /// Sets the slot's gem number on the working copy to 0, returns the shown gem to its source,
    /// plays the unequip sound and reprices.
    /// </summary>
    private void RemoveGem(GemObject targetGem, int slotNo)
    {
        switch (slotNo)
        {
            case 1:
                monster.gemFirst = 0;
                monster._gemFirst = null;
                break;
            case 2:
                monster.gemSecond = 0;
                monster._gemSecond = null;
                break;
            case 3:
                monster.gemSkill = 0;
                monster._gemSkill = null;
                if (monster.combatSkill != null)
                    monster.combatSkill.gem = null;
                break;
        }

        RemoveGemFromSlot(targetGem);

        if (gemUnequipAudioClip != null)
        {
            NGUITools.PlaySound(gemUnequipAudioClip);
        }

        monsterItem.Monster = monster;
        UpdateButtons();
    }

    /// <summary>
    /// A gem staged from an inventory object gets that object's temporary count raised by one, and
    /// the link is dropped. A gem with no Parent was on the monster from the start, so a temporary
    /// entry is added to the inventory at the slot's position. Empty slots are skipped.
    /// </summary>
    private void RemoveGemFromSlot(GemObject slot)
    {
        if (slot == null || slot.Gem == null)
            return;

        Debug.Log("RemoveGemFromSlot");

        if (slot.Parent != null)
        {
            slot.Parent.TemporaryDeltaAmount(+1);
            slot.Parent = null;
        }
        else
        {
            gemInventory.AddTemporaryGemToInventory(slot.Gem, slot.transform.position);
        }
    }

    private void RemoveTemporaryGems()
    {
        gemInventory.RemoveTemporaryGems();
    }

    #endregion

    #region API control

    /// <summary>
    /// Diffs the original against the working copy over slots 1 to 3 with Gem.Compare. In a changed
    /// slot, a new gem becomes an install entry and an old gem becomes an uninstall entry. The old
    /// gem's removal price, looked up by level in Gem.gemRemoveInfo, is added to the totals. For
    /// example, swapping out a level-2 gem costs gemRemoveInfo[2], while filling an empty slot
    /// costs nothing.
    /// </summary>
    private void UpdateButtons(bool confirmed = false)
    {
        int estimatedEssence = 0;
        int estimatedNep = 0;

        bool hasChanged = false;
        Gem before = null;
        Gem after = null;

        List<GemInstallApiInfo> removeInfo = new List<GemInstallApiInfo>();
        List<GemInstallApiInfo> setInfo = new List<GemInstallApiInfo>();

        for (int index = 1; index <= 3; index++)
        {
            before = originalMonster.GetGem(index);
            after = monster.GetGem(index);

            if (Gem.Compare(before, after) != 0)
            {
                hasChanged = true;
                if (after != null)
                {
                    Gem gem = InventoryData.Inventory.FindAGem(after.gemNum, after.gemLevel);
                    if (gem == null)
                    {
                        Debug.Log("no gem.");
                        // If a staged gem is no longer in the inventory, the method stops before
                        // touching labels or buttons, and no request is sent.
                        return;
                    }
                    setInfo.Add(
                                new GemInstallApiInfo()
                                {
                                    slotNo = index,
                                    playerMonsterNum = originalMonster.playerMonsterNum,
                                    playerGemNum = gem.playerGemNum
                                }
                               );
                }
                if (before != null)
                {
                    estimatedEssence += Gem.gemRemoveInfo[before.gemLevel].essence;
                    estimatedNep += Gem.gemRemoveInfo[before.gemLevel].nep;
                    removeInfo.Add(
                                   new GemInstallApiInfo()
                                   {
                                       slotNo = index,
                                       playerMonsterNum = originalMonster.playerMonsterNum,
                                       playerGemNum = before.playerGemNum
                                   }
                                  );
                }
            }
        }

        buttonRollback.isEnabled = hasChanged;
        foreach (var priceLabel in essencePriceLabels)
        {
            priceLabel.text = estimatedEssence.ToString("N0");
        }
        foreach (var priceLabel in nepPriceLabels)
        {
            priceLabel.text = estimatedNep.ToString("N0");
        }

        // When confirmed, essence is checked before nep, and a shortfall opens the charge popup
        // for that currency and stops. Otherwise clicks are blocked until PerformApiRequest turns
        // them back on.
        if (confirmed && hasChanged)
        {
            Player player = SessionUtil.FindPlayer();
            if (player == null)
                return;

            if (estimatedEssence > 0 && !player.HasMoney(MoneyType.ESSENCE, estimatedEssence))
            {
                SceneManager.Instance.PopupChargeMoney(MoneyType.ESSENCE, null, null);
                return;
            }

            if (estimatedNep > 0 && !player.HasMoney(MoneyType.NEP, estimatedNep))
            {
                SceneManager.Instance.PopupChargeMoney(MoneyType.NEP, null, null);
                return;
            }

            SceneManager.Instance.EnableClick(false, 0);
            StartCoroutine(PerformApiRequest(removeInfo, setInfo));
        }
        else
        {
            // Unconfirmed calls enable the action buttons only when something changed and show one
            // of four by cost. Free shows when both totals are 0, essence when only essence is
            // positive, nep when only nep is, and the combined button when both are.
            buttonNep.isEnabled = hasChanged;
            buttonEssence.isEnabled = hasChanged;
            buttonEssenceNep.isEnabled = hasChanged;
            buttonFree.isEnabled = hasChanged;

            buttonFree.gameObject.SetActive(estimatedEssence <= 0 && estimatedNep <= 0);
            buttonEssence.gameObject.SetActive(estimatedEssence > 0 && estimatedNep <= 0);
            buttonEssenceNep.gameObject.SetActive(estimatedEssence > 0 && estimatedNep > 0);
            buttonNep.gameObject.SetActive(estimatedEssence <= 0 && estimatedNep > 0);
        }
    }

    /// <summary>
    /// Sends every uninstall before any install, one at a time, each waiting for the previous
    /// request's coroutine. Afterwards clicks are re-enabled, the first-gem skip is rearmed and the
    /// scene goes back.
    /// </summary>
    private IEnumerator PerformApiRequest(List<GemInstallApiInfo> uninstall, List<GemInstallApiInfo> install)
    {
        countApiRequest = 0;
        if (uninstall != null)
        {
            foreach (GemInstallApiInfo info in uninstall)
            {
                yield return StartCoroutine(
                                            ApiRequestFactory
                                .GemUninstall(info.slotNo, info.playerMonsterNum, info.playerGemNum)
                                .Send<object>(OnCompleteApiRequest)
                                           );
            }
        }
        if (install != null)
        {
            foreach (GemInstallApiInfo info in install)
            {
                yield return StartCoroutine(
                                            ApiRequestFactory
                                .GemInstall(info.slotNo, info.playerMonsterNum, info.playerGemNum)
                                .Send<object>(OnCompleteApiRequest)
                                           );
            }
        }

        SceneManager.Instance.EnableClick(true, 0);

        ignoreFirstGem = false;
        SceneManager.Instance.GoBack();
    }

    private void OnCompleteApiRequest(object obj)
    {
        countApiRequest++;
    }

    #endregion

    #region Button actions

    /// <summary>
    /// On OK, UpdateButtons(true) rebuilds the diff and sends it, so the requests match the state
    /// at confirmation time.
    /// </summary>
    private void OnClickEquip()
    {
        SceneManager.Instance.Popup("CommonPopup")
                    .Show(
                          CommonPopup.ButtonType.OK_CANCEL, "GEM_EQUIP_CONFIRM", () => {
                              UpdateButtons(true);
                          }, null
                         );
    }

    /// <summary>
    /// Returns each slot's gem to its source and drops the temporary inventory gems. It then
    /// re-clones the original, so the working copy and the buttons match the starting state.
    /// </summary>
    private void OnClickRollback()
    {
        Debug.Log("rollback");

        RemoveGemFromSlot(gemSlot1);
        RemoveGemFromSlot(gemSlot2);
        RemoveGemFromSlot(gemSlot3);
        RemoveTemporaryGems();

        if (monster.combatSkill != null)
            monster.combatSkill.gem = null;

        monster = (Monster)originalMonster.Clone();
        monsterItem.Monster = monster;
        UpdateButtons();
    }

    #endregion
}
