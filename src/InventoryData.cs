using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

/// <summary>
/// The client copy of the player's monsters, baits and gems, shared by all scenes, and the server
/// calls that change it. SceneManager adds this component to its object. Every answer that carries
/// modifyData is applied through Sync, so the calls here need not touch the inventory themselves.
/// </summary>
public class InventoryData : MonoBehaviour
{
    public static Inventory Inventory { get; private set; }

    /// <summary>
    /// Called by ApiRequest for every answer with modifyData, errors included: applies the changes
    /// and then tells the panels (SceneManager.NotifySyncInventoryData).
    /// </summary>
    public static void Sync(ResultModifyContainer data)
    {
        if (Inventory != null)
        {
            Inventory.Sync(data);
        }

        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.NotifySyncInventoryData(data);
        }
    }

    /// <summary>
    /// True when the monster inventory is full; the full-inventory popup is then shown, and its OK
    /// runs onGoToInventory.
    /// </summary>
    public static bool CheckMonsterInventoryFull(Action onGoToInventory)
    {
        if (Inventory == null || !Inventory.IsMonsterInventoryFull)
        {
            return false;
        }

        Player player = SessionUtil.FindPlayer();
        FullInventoryPopup popup = SceneManager.Instance.Popup<FullInventoryPopup>("FullInventoryPopup");
        popup.Show(InventoryType.MONSTER, CommonPopup.ButtonType.OK_CANCEL, "ALERT_INVENTORY_FULL_POPUP",
                   Inventory.monsters.Count, player.inventorySlot, onGoToInventory);
        return true;
    }

    /// <summary>
    /// True when the gem inventory is full; the full-inventory popup is then shown, and its OK runs
    /// onGoToGem. With withMonsterInventory (before a combat, where both fill up) a monster
    /// inventory that is full as well is shown in the same popup.
    /// </summary>
    public static bool CheckGemInventoryFull(bool withMonsterInventory, Action onGoToGem)
    {
        if (Inventory == null || !Inventory.IsGemInventoryFull)
        {
            return false;
        }

        Player player = SessionUtil.FindPlayer();
        FullInventoryPopup popup = SceneManager.Instance.Popup<FullInventoryPopup>("FullInventoryPopup");
        if (withMonsterInventory && Inventory.IsMonsterInventoryFull)
        {
            popup.Show(InventoryType.MONSTER_GEM, CommonPopup.ButtonType.OK_CANCEL, "ALERT_GEM_AND_MONSTER_INVENTORY_FULL_POPUP",
                       Inventory.gemUsedSlot, player.gemInventorySlot, Inventory.monsters.Count, player.inventorySlot, onGoToGem);
        }
        else
        {
            popup.Show(InventoryType.GEM, CommonPopup.ButtonType.OK_CANCEL, "ALERT_GEM_INVENTORY_FULL_POPUP",
                       Inventory.gemUsedSlot, player.gemInventorySlot, onGoToGem);
        }
        return true;
    }

    /// <summary>
    /// Fetches the whole inventory from the server; Inventory is set once the answer is read
    /// (and stays as it was on an error).
    /// </summary>
    public IEnumerator Load(CommonPopup loadingPopup = null)
    {
        ApiRequest<Inventory> request = ApiRequestFactory.GetInventory();

        if (loadingPopup != null)
        {
            yield return loadingPopup.ShowProgress(request, OnLoadInventory);
        }
        else
        {
            yield return StartCoroutine(request.Send(OnLoadInventory));
        }
    }

    private void OnLoadInventory(Inventory inventory)
    {
        inventory.CalculateGemUsedSlot();
        Inventory = inventory;
    }

    /// <summary>
    /// Buys more monster slots; done gets true on success and false on an error.
    /// </summary>
    public void ExtendInventory(Action<bool> done = null)
    {
        Request(ApiRequestFactory.ExtendInventory(), r =>
        {
            if (done != null)
                done(r);
        }, (code, message) =>
        {
            if (done != null)
                done(false);
            return false;
        });
    }

    /// <summary>
    /// Opens one more combat deck; done gets the new number of usable decks.
    /// </summary>
    public void ExpandCombatDeck(Action<int> done)
    {
        Request(ApiRequestFactory.ExpandCombatDeck(), done);
    }

    /// <summary>
    /// Sends the whole deck. showProgress false (in the tutorial) sends it without the loading
    /// popup.
    /// </summary>
    public void SaveCombatDeck(UpdateCombatDeckData data, Action done, bool showProgress)
    {
        Request(ApiRequestFactory.SaveCombatDeck(data), r =>
        {
            if (done != null)
                done();
        }, null, showProgress);
    }

    public void UpdateYardDeck(UpdateYardDeckData data, Action<YardInfo> done)
    {
        Request(ApiRequestFactory.UpdateYardDeck(data), done);
    }

    public void UpdateBaitYardDeck(UpdateYardDeckData data, Action<YardInfo> done)
    {
        Request(ApiRequestFactory.UpdateBaitYardDeck(data), done);
    }

    public void SellMonster(List<Monster> monsters, Action<List<MonsterSellResult>> done)
    {
        Request(ApiRequestFactory.SellMonster(monsters.ConvertAll(m => m.playerMonsterNum).ToArray()), done);
    }

    public void SellMonster(Monster monster, Action<List<MonsterSellResult>> done)
    {
        SellMonster(new List<Monster> { monster }, done);
    }

    public void SellBait(Bait bait, Action<BaitSellResult> done)
    {
        Request(ApiRequestFactory.SellBait(bait.baitNum), done);
    }

    /// <summary>
    /// Feeds sources to target. The grown target and the removed sources come back through
    /// OnSyncInventoryData.
    /// </summary>
    public void GrowMonster(Monster target, List<Monster> sources, Action done)
    {
        Request(ApiRequestFactory.GrowMonster(target.playerMonsterNum, sources.ConvertAll(m => m.playerMonsterNum).ToArray()), r =>
        {
            if (done != null)
                done();
        });
    }

    /// <summary>
    /// Upgrades target with sources. The result comes back through OnSyncInventoryData.
    /// </summary>
    public void UpgradeMonster(bool premium, Monster target, List<Monster> sources, Action done)
    {
        Request(ApiRequestFactory.UpgradeMonster(premium, target.playerMonsterNum, sources.ConvertAll(m => m.playerMonsterNum).ToArray()), r =>
        {
            if (done != null)
                done();
        });
    }

    /// <summary>
    /// Runs a call behind the loading popup, or, without showProgress, on this object.
    /// </summary>
    private void Request<T>(ApiRequest<T> request, Action<T> okAction, Func<int, string, bool> errorHandler = null, bool showProgress = true)
    {
        if (showProgress)
        {
            GetComponent<SceneManager>().Popup("LoadingPopup").ShowProgress(request, okAction, errorHandler);
        }
        else
        {
            StartCoroutine(request.Send(okAction, errorHandler));
        }
    }
}
