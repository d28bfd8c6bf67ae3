/*
 * Shows the attacker's maximum win crowns from the battle info, and hides itself where crowns do
 * not apply.
 */
using UnityEngine;
using TMPro;

public class BattleCrownCounter : MonoBehaviour {

    public void init(BattleManager attackManager)
    {
        // The counter stays only in an attack or against a showdown defender, never in the
        // tutorial, and only when the defender's TID is PVP, fake PVP or showdown; otherwise the
        // object is deactivated and init returns.
        bool enabled = SingletonMono<SceneManager>.Instance.isAttack();
        bool showdown = Singleton<DataPersistent>.Instance.getDefender().getPlayerInfo().getTID().isShowdown();
        enabled |= showdown;
        if(enabled)
        {
            enabled = !GameInfo.Instance.playingTutorial;
            enabled = enabled && (Singleton<DataPersistent>.Instance.getDefender().getPlayerInfo().getTID().isPVP_or_FakePVP() || showdown);
        }

        if (!enabled)
        {
            this.gameObject.SetActive(false);
            return;
        }

        TextMeshProUGUI text = this.transform.Find("Text").GetComponent<TextMeshProUGUI>();

        int min = 0, max = 0;
        if (!SingletonMono<SceneManager>.Instance.isReplay())
        {
            min = attackManager.getBattleController().getBattleInfo().getAtkWinCrownsMax();
            max = attackManager.getBattleController().getBattleInfo().getAtkLoseCrownsMax();
        }
        else
        {
            min = attackManager.getBattleController().getBattleInfo().getAtkWinCrownsMax();
            max = attackManager.getBattleController().getBattleInfo().getAtkLoseCrownsMax();
        }

        string color = "FF9C9C";

        // Only the win-crown maximum is written to the label.
        text.text = min.ToString();
    }

}
