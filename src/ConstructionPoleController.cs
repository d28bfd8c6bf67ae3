/*
 * Shows construction poles around a map entity while it is upgraded, removed, repaired or created,
 * and returns them to a pool when the work ends. initListeners must run first: it stores the
 * entity controller that the other methods read, and it hooks start events to loadPoles and finish
 * events to clearPoles. The factory is handed this controller in loadPoles, addPole grows the pole
 * list, and moveBuilding keeps the poles drawn just above the entity's sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstructionPoleController : MonoBehaviour
{
    private List<Transform> _poles;

    private BattleMapEntityController _battleMapEntityController;

    private void Awake()
    {
        // The component is driven only by listener callbacks, so it starts disabled.
        enabled = false;
        _poles = new List<Transform>();
    }

    public void initListeners(BattleMapEntityController battleMapEntityController)
    {
        _battleMapEntityController = battleMapEntityController;
        _battleMapEntityController.getListeners().addCanBuildListener(moveBuilding, 1);
        _battleMapEntityController.getListeners().addStartUpgradeListener(startUpgrade);
        _battleMapEntityController.getListeners().addFinishUpgradeListener(finishUpgrade);
        // Remove and repair starts reuse startUpgrade, and their finishes reuse finishRemove, so
        // every kind of work shows and clears the same poles.
        _battleMapEntityController.getListeners().addStartRemoveListener(startUpgrade);
        _battleMapEntityController.getListeners().addFinishRemoveListener(finishRemove);
        _battleMapEntityController.getListeners().addStartRepairListener(startUpgrade);
        _battleMapEntityController.getListeners().addFinishRepairListener(finishRemove);
    }

    private void onBattleMapLoaded()
    {
        if (_battleMapEntityController !=  null)
        {
            if (_battleMapEntityController.isUpgrading() ||
                _battleMapEntityController.isRemoving())
            {

                startUpgrade();
            }
        }
        
    }

    void startUpgrade()
    {
        loadPoles();
    }

    void finishRemove()
    {
        finishUpgrade(true);
    }

    void finishUpgrade(bool successful)
    {
        clearPoles();
    }

    bool moveBuilding(bool canBuild)
    {
        // Runs on each can-build check during upgrade, removal or creation: with no poles it loads
        // them, otherwise it sets each pole's sortingOrder one above the entity's Sprite child,
        // e.g. sprite 40 gives poles 41. It returns true in every case.
        if (_battleMapEntityController.isUpgrading() ||
            _battleMapEntityController.isRemoving() ||
            _battleMapEntityController.isCreating())
        {
            if (_poles == null || _poles.Count == 0)
            {
                loadPoles();
            }
            else if (_poles != null && _battleMapEntityController != null)
            {
                int order = _battleMapEntityController.getBattleMapGameEntity().transform.Search("Sprite").GetComponent<SpriteRenderer>().sortingOrder;

                for (int i = 0; i < _poles.Count; ++i)
                {
                    _poles[i].GetComponent<SpriteRenderer>().sortingOrder = order + 1;                    
                }
            }
        }

        return true;
    }

    public void addPole(Transform pole)
    {
        if (_poles == null)
        {
            _poles = new List<Transform>();
        }

        _poles.Add(pole);
    }

    private void loadPoles()
    {
        SingletonMono<BattleMap>.Instance.getComplementFactory().setupConstructionPosts(_battleMapEntityController.getBattleMapGameEntity(), this);
    }

    private void clearPoles()
    {
        if (_poles != null)
        {
            for (int i = _poles.Count - 1; i >= 0; i--)
            {
                // Scale is reset to 1 before freeing, so a pole reused from the pool does not keep
                // the scale it had while in use.
                CSTransform.setScale(_poles[i], 1.0f, 1.0f, 1.0f);
                PoolSystem.buildingConstructionPolesPrefabPool.free(_poles[i].gameObject);
            }
            _poles.Clear();
        }
    }

    void OnDestroy()
    {
        // During reload or quit the teardown is skipped, leaving poles and listeners as they are.
        if (GameApplication.reLoading || GameApplication.quitting)
        {
            return;
        }

        clearPoles();

        // These removals mirror the registrations in initListeners one to one.
        _battleMapEntityController.getListeners().removeCanBuildListener(moveBuilding);
        _battleMapEntityController.getListeners().removeStartUpgradeListener(startUpgrade);
        _battleMapEntityController.getListeners().removeFinishUpgradeListener(finishUpgrade);
        _battleMapEntityController.getListeners().removeStartRemoveListener(startUpgrade);
        _battleMapEntityController.getListeners().removeFinishRemoveListener(finishRemove);
        _battleMapEntityController.getListeners().removeStartRepairListener(startUpgrade);
        _battleMapEntityController.getListeners().removeFinishRepairListener(finishRemove);
    }
}
