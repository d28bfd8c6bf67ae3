/*
 * Shows the running count of one chest type in the battle HUD. init picks the chest at zero-based
 * position orderLvl among the battle's total-treasure entries, fills in that chest's level label
 * and sprite, and subscribes to the battle controller's treasure events. Current-count events for
 * that chest update the stored count and redraw it as "X<count>". If there are fewer chest types
 * than orderLvl + 1, the counter hides itself instead. OnDestroy unsubscribes unless the app is
 * reloading or quitting.
 */
using Facebook.Unity;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class BattleTreasureCounter : MonoBehaviour
{
    public TextMeshProUGUI _amount;

    public Image _image;

    public TextMeshProUGUI _levelAmount;

    private int _current;

    private BattleController _battleController;

    private ChestModel chestModel;

    public void init(BattleManager attackManager, int orderLvl)
    {
        _battleController = attackManager.getBattleController();
        IDictionary<ChestModel, int> totalTreasures = _battleController.getBattleInfo().getTotalTreasures();
        // The slot is used only when an entry exists at zero-based position orderLvl; for example,
        // orderLvl 2 needs at least 3 chest types.
        if (totalTreasures.Count >= orderLvl + 1)
        {
            ICollection<ChestModel> keys = totalTreasures.Keys;
            int index = 0;
            using (IEnumerator<ChestModel> enumerator = keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ChestModel chest = enumerator.Current;
                    // The post-increment compares the old index, so the key at position orderLvl
                    // is taken: with orderLvl 1, key 0 is skipped and key 1 is chosen. The result
                    // follows the dictionary's enumeration order.
                    if (index++ >= orderLvl)
                    {
                        chestModel = chest;
                        break;
                    }
                }
            }
            // The starting count comes from the dictionary; later values arrive only through the
            // change event.
            _current = totalTreasures[chestModel];
            KeyValuePair<string, string> levelParameter = new KeyValuePair<string, string>("<level>", chestModel.Level.ToString());
            _levelAmount.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelParameter);
            // Each init call adds one pair of handlers, and OnDestroy removes one pair.
            _battleController.OnCurNumTreasuresChanged += handleCurrentTresauresChange;
            _battleController.OnTotalNumTreasuresChanged += handleMaxTresauresChange;
            if (chestModel != null)
            {
                Sprite guiSprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(chestModel.InCardImage);
                _image.sprite = guiSprite;
            }
            updateText();
        }
        else
        {
            base.gameObject.SetActive(false);
        }
    }

    public void handleCurrentTresauresChange(ChestModel chestModel, int currentTresaures)
    {
        // Every counter receives events for all chests, so only events for the chest chosen in
        // init change the stored count.
        if (this.chestModel == chestModel)
        {
            _current = currentTresaures;
            updateText();
        }
    }

    public void handleMaxTresauresChange(ChestModel chestModel, int maxTresaures)
    {
        // The new maximum is not stored; the text is just redrawn with the current count.
        updateText();
    }

    public void updateText()
    {
        _amount.text = "X" + _current;
    }

    private void OnDestroy()
    {
        // While reloading or quitting, no unsubscribing is done and the BattleMap singleton is not
        // looked up.
        if (GameApplication.reLoading || GameApplication.quitting)
        {
            return;
        }

        if (SingletonMono<BattleMap>.Instance.getAttackManager() != null)
        {
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnCurNumTreasuresChanged -= handleCurrentTresauresChange;
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnTotalNumTreasuresChanged -= handleMaxTresauresChange;
        }
    }
}
