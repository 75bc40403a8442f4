/*
 * Shows a sort-by menu for monster lists and reports the picked field to a caller-supplied
 * callback. Show stores the callback and opens the popup. Each SortBy handler passes its own
 * MonsterField to Close, which hides the popup and then invokes the callback. Cancel and back only
 * hide it, without calling back.
 */
using System;
using UnityEngine;
using Zenrilin.Model;

[AddComponentMenu("Zenrilin/Popup/MonsterSortByPopup")]
public class MonsterSortByPopup : MonoBehaviour {

    /// <summary>
    /// Set by Show and kept after closing; OnCancel does not clear it, so only the next Show
    /// replaces it.
    /// </summary>
    Action<MonsterField> action;

    public void Show(Action<MonsterField> action) {
        this.action = action;
        this.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Hides before invoking, so a callback that calls Show again leaves the popup open instead of
    /// having it closed afterwards.
    /// </summary>
    void Close(GameObject go, MonsterField field){
        this.gameObject.SetActive(false);
        if(action != null){
            action(field);
        }
    }
    private void OnCancel()
    {
        this.gameObject.SetActive(false);
    }
    
    private void OnBackButtonPressed()
    {
        OnCancel();
    }

    private void SortByAttackPower(GameObject go)
    {
        this.Close(go, MonsterField.ATTACK_POWER);
    }

    private void SortByCollectTime(GameObject go)
    {
        this.Close(go, MonsterField.CREATE_DTM);
    }

    private void SortByDiligency(GameObject go)
    {
        this.Close(go, MonsterField.DILIGENCY);
    }

    private void SortByGrade(GameObject go)
    {
        this.Close(go, MonsterField.MONSTER_GRADE);
    }

    private void SortByHp(GameObject go)
    {
        this.Close(go, MonsterField.HP);
    }

    private void SortByLevel(GameObject go)
    {
        this.Close(go, MonsterField.LEVEL);
    }

    private void SortByName(GameObject go)
    {
        this.Close(go, MonsterField.MONSTER_NAME);
    }

    private void SortByRarity(GameObject go)
    {
        this.Close(go, MonsterField.MONSTER_RARITY);
    }

    private void SortByCost(GameObject go)
    {
        this.Close(go, MonsterField.MONSTER_COST);
    }
}
