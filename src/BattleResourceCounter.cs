/*
 * Shows how much of one resource is still left to gain in a battle, kept current by the battle
 * controller's current and total resource events.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BattleResourceCounter : MonoBehaviour
{
    public EResource _resource;
    public List<TID> _disableIfNotBuildings;
    public bool _removeIfMaxIsZero;

    protected TextMeshProUGUI _textAmount;

    protected int _curAmount = 0;
    protected int _maxAmount = 0;

    /// <summary>
    /// Hides the object and returns early while scouting any defender other than a showdown one,
    /// when any listed building type has no building on the map, or when the main player's maximum
    /// for the resource is zero. Otherwise it reactivates the object, subscribes and draws the
    /// first value.
    /// </summary>
    public virtual void init(BattleManager attackManager)
    {
        if (SingletonMono<SceneManager>.Instance.isScout())
            if(Singleton<DataPersistent>.Instance.getOtherPlayer().getPlayerInfo().getTID() != TID.TID_SHOWDOWN_PVP)
            {
                this.gameObject.SetActive(false);
                return;
            }
        if(_disableIfNotBuildings != null && _disableIfNotBuildings.Count > 0)
        {
            for(int i = 0; i < _disableIfNotBuildings.Count; ++i)
            {
                if(SingletonMono<BattleMap>.Instance.getAllBuildingsByType(_disableIfNotBuildings[i]).Count <= 0)
                {
                    this.gameObject.SetActive(false);
                    return;
                }
            }
        }

        if(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(_resource) == 0)
        {
            this.gameObject.SetActive(false);
            return;
        }

        if(!this.gameObject.activeSelf)
            this.gameObject.SetActive(true);

        _textAmount = this.transform.Find("Text").GetComponent<TextMeshProUGUI>();

        BattleController bc = attackManager.getBattleController();

        bc.OnCurResourceChanged += handleCurrentResourceChange;
        bc.OnTotResourceChanged += handleMaxResourceChange;

        // The starting total is the battle info's total reward for this resource; later changes
        // arrive through handleMaxResourceChange.
        _maxAmount = bc.getBattleInfo().getReward(_resource, BattleInfo.ETypeReward.total);

        updateText();
    }

    public void handleCurrentResourceChange(EResource res, int amount)
    {
        // Both handlers skip events for other resources, since each counter subscribes to the same
        // controller events.
        if (res == _resource)
        {
            _curAmount = amount;
            updateText();
        }
    }

    public void handleMaxResourceChange(EResource res, int max)
    {
        if(res == _resource)
        {
            _maxAmount = max;
            updateText();
        }
    }

    protected virtual void updateText()
    {
        // For example, a total of 5000 with 1200 collected shows 3800.
        _textAmount.text = (_maxAmount - _curAmount).ToString();
    }

    private void OnDestroy()
    {
        if (GameApplication.reLoading || GameApplication.quitting)
            return;

        // Unsubscribes through the BattleMap singleton, and skips this when the battle map or its
        // attack manager is no longer there.
        if (SingletonMono<BattleMap>.Instance != null && SingletonMono<BattleMap>.Instance.getAttackManager() != null)
        {
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnCurResourceChanged -= handleCurrentResourceChange;
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnTotResourceChanged -= handleMaxResourceChange;
        }
    }
}
