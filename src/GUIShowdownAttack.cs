/*
 * Wires the Next, Previous and Attack buttons of the showdown attack screen to the main player's
 * ShowdownPlayerAttackOrder. On the attack scene it waits for the battle map to load once, then,
 * if the opponent is a showdown opponent, shows the enemy counter and battle results and sets the
 * Attack button's visibility and tint. Attack checks that a showdown is still running and that
 * attack conditions pass before attacking the current player.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GUIShowdownAttack : MonoBehaviour
{
    public Button NextBtn;
    public Button PrevBtn;
    public Button AttackBtn;
    public TextMeshProUGUI AttackBtnCounterText;
    public GUIShowdownBattleResults BattleResults;
    public bool isAttackScene;

    void Start()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();

        if (NextBtn != null)
            NextBtn.onClick.AddListener(Next);

        if (PrevBtn != null)
            PrevBtn.onClick.AddListener(Prev);

        if (AttackBtn != null)
            AttackBtn.onClick.AddListener(Attack);

        // Only attack scenes listen for the battle map load; elsewhere only the buttons are wired.
        if (!isAttackScene)
            return;

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += SceneManager_Instance_OnBattleMapSceneWasLoaded;
    }

    private void SceneManager_Instance_OnBattleMapSceneWasLoaded(GameScene newScene)
    {
        TID tid = Singleton<DataPersistent>.Instance.getOtherPlayer().getPlayerInfo().getTID();
        bool isShowdown = tid.isShowdown();

        // Unsubscribes first, so the handler runs once per Start.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= SceneManager_Instance_OnBattleMapSceneWasLoaded;

        if (isShowdown)
        {
            Player main = Singleton<DataPersistent>.Instance.getMainPlayer();
            ShowdownPlayerAttackOrder order = main.Showdown.ShowdownPlayerAttackOrder;
            // ScoutIndex is zero-based; an index of 0 with 5 ordered players shows "Enemy 1/5".
            int current = (order.ScoutIndex) + 1;
            int total = order.PlayersAttackOrdered.Length;
            AttackBtnCounterText.text = "Enemy " + current + "/" + total;

            BattleResults.Refresh(order);

            bool btnDisabled = main.Showdown.Current == null;
            // The button is hidden once the current opponent has been attacked.
            AttackBtn.gameObject.SetActive(!order.Current.Attacked);
            Image img = AttackBtn.GetComponent<Image>();
            // Dims to 65% brightness when no showdown is running; multiplying Color.white also
            // scales alpha, so alpha is set back to 1.
            Color color = Color.white * (btnDisabled ? 0.65f : 1f);
            color.a = 1;
            img.color = color;

        }
    }

    void Next()
    {
        // Removing the listener makes the button respond to one click only; the order change is
        // expected to move the scene on.
        NextBtn.onClick.RemoveAllListeners();

        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        Showdown showdown = player.Showdown;
        showdown.ShowdownPlayerAttackOrder.ScoutNext();
    }

    void Prev()
    {
        PrevBtn.onClick.RemoveAllListeners();

        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        Showdown showdown = player.Showdown;
        showdown.ShowdownPlayerAttackOrder.ScoutPrevious();
    }

    void Attack()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        // The tint is rechecked on each click because the showdown may have expired since the
        // scene loaded.
        var inactive = player.Showdown.Current == null;
        if(AttackBtn.gameObject.activeSelf)
        {
            Image img = AttackBtn.GetComponent<Image>();
            Color color = Color.white * (inactive ? 0.65f : 1f);
            color.a = 1;
            img.color = color;
        }
        if (inactive)
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_SHOWDOWN_EXPIRE_TEXT, Color.red);
            return;
        }
        // Raises the GUIManager Showdown flag before checkAttackConditions is evaluated.
        SingletonMono<GUIManager>.Instance.Showdown = true;

        if (SingletonMono<GUIManager>.Instance.checkAttackConditions(false))
        {
            Showdown showdown = player.Showdown;
            showdown.ShowdownPlayerAttackOrder.AttackCurrentPlayer();
            // Listeners are removed only after a successful attack, so a click that fails the
            // attack conditions can be retried.
            AttackBtn.onClick.RemoveAllListeners();
        }
    }
}
