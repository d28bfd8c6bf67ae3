/*
 * Shows mana as text and a fill bar when the battle map opens. In an attack it reads current and
 * total mana from the attack manager's attack items; while scouting it reads the main player's
 * stored mana resource. Without equipped spells, and in any other scene, the object deactivates
 * itself.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattleManaCounter : MonoBehaviour 
{
    private TextMeshProUGUI _textAmount;

    private AttackItems _attackItems;
    private Image _bar;

    private void Awake()
    {
        _attackItems = BattleMap.Instance.getAttackManager().getAttackItems();

        _textAmount = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _bar = transform.Find("Bar").GetComponent<Image>();

        // The counter is filled only here in Awake; nothing in this class refreshes it as mana
        // changes.
        if (SingletonMono<SceneManager>.Instance.isAttack())
            updateAttackCounter(_attackItems.getCurrentMana(), 0);
        else
            updateScoutCounter();
    }

    private void updateScoutCounter()
    {
        bool isScout = SingletonMono<SceneManager>.Instance.isScout();

        if (isScout && Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().haveSpellsEquipped())
        {
            this.gameObject.SetActive(true);

            int actualAmount = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.MANA);
            int maxAmount = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.MANA);

            _textAmount.text = actualAmount + "/" + maxAmount;
            // The float cast avoids integer division, so 30 of 120 fills a quarter of the bar.
            _bar.fillAmount = actualAmount / (float)maxAmount;
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    private void updateAttackCounter(int mana, int modify)
    {
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().haveSpellsEquipped())
        {
            _textAmount.text = mana.ToString() + "/" + _attackItems.getTotalMana();

            _bar.fillAmount = (float)mana / _attackItems.getTotalMana();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (GameApplication.reLoading || GameApplication.quitting)
            return;

        if (_attackItems != null)
        {
        }
    }
}
