/*
 * Shows a spawn hint during attacks for attackers below a configured player level, outside the
 * tutorial, and hides itself in every other case. It listens to the static unit-spawn event until
 * the attacker's first unit appears, then unsubscribes and deactivates.
 */
using UnityEngine;
using TMPro;
using Cocos2D;

public class SpawnHints : MonoBehaviour {
    private TextMeshProUGUI _headerText;
    private TextMeshProUGUI _text;

    private float _timeToFadeOut = 2f;
    private float _delayTime = 2f;

    void Awake()
    {
        init();
    }

    private void init()
    {
        if (SceneManager.Instance.isAttack() && !GameInfo.Instance.playingTutorial)
        {
            if (Singleton<DataPersistent>.Instance.getAttacker().getPlayerInfo().getPlayerLevel() < BaseModel<GlobalsModel>.FindByName("LEVEL_UNTIL_SHOW_ATTACK_HOLD_HINT_TEXT").NumberValue)
            {
                BattleMapGameEntity.UnitPostSpawnEvent     += onUnitSpawn;
            }
            else
            {
                hide();
            }
        }
        else {
            hide();
        }
    }

    private void onUnitSpawn(Unit unit)
    {
        // Units that belong to the defender leave the hint up.
        if (!unit.player.isAttacker()) return;
        BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawn;

        hide();
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    public void hideWithFadeOut()
    {
        // Waits two seconds, then fades the CanvasGroup alpha from 1 to 0 over two seconds. The
        // object stays active.
        CCDelayTime delayA = new CCDelayTime(_delayTime);
        CCActionFadeOutCanvasGroup fadeOut = new CCActionFadeOutCanvasGroup(_timeToFadeOut, 1, 0);
        CCSequence delayF = new CCSequence(delayA, fadeOut);

        CCActionManager.Instance.AddAction(delayF, GetComponent<CanvasGroup>(), false);

    }

    void OnDestroy()
    {
        // The event is static, so the handler is removed here as well. Removing a handler that was
        // never added does nothing.
        BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawn;
    }
}
