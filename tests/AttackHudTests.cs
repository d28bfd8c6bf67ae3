using System.Collections.Generic;
using Daldevo.CompactVersion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The attack HUD's pieces made by the start program, from the booted village (main_player.json, a level-3 player past the
// tutorial): in an attack on the bandit camp, the camp's hint (it fades once the battle starts), the battle's mana counter
// and the boxes that a tap on an attack bar item shows to switch it for another; in a scout, the list of the player's own
// troops and spells.
public class AttackHudTests
{
    static Player me() { return DataPersistent.Instance.getMainPlayer(); }

    static BattleController battle()
    {
        BattleMap map = SingletonMono<BattleMap>.Instance;
        return map == null || map.getAttackManager() == null ? null : map.getAttackManager().getBattleController();
    }

    static ViewAttackButtons attackBar()
    {
        GameObject bar = GameObject.Find("ViewAttackUnitsButtons");
        return bar == null ? null : bar.GetComponent<ViewAttackButtons>();
    }

    static Transform attackObjects(string path) { return GameObject.Find("AttackObjects").transform.Find(path); }

    static string text(string path) { return attackObjects(path).GetComponent<TextMeshProUGUI>().text; }

    [Fact]
    public void theCampsHintFadesAsTheBattleStartsTheManaCounterShowsTheBattlesManaAndTheArchersAreSwitchedForGuardians()
    {
        using (TestGame game = new TestGame())
        {
            List<string> requests = new List<string>();
            game.server.Log = line => { lock (requests) requests.Add(line); };
            Assert.True(game.bootPastTheTutorial());

            // the campaign's attack button: the bandit camp, its pre-battle
            GUIManager gui = SingletonMono<GUIManager>.Instance;
            Assert.True(TestGame.runUntil(() => gui.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog) != null));
            Assert.True(gui.openDialog(GUIManager.EDialogs.PreAttackDialog));
            TestGame.frames(2);
            gui.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).transform
                .Find("CampaignScene/BanditCampaign/BanditNodeGUIPrefabSelectedPrefab/AttackButton").GetComponent<UIButton>().onClick.Invoke();
            Assert.True(TestGame.runUntil(() => battle() != null && battle().getBattleState() == BattleController.BattleState.PreBattle
                && attackBar() != null && attackBar().Buttons != null, 30));

            // the camp's hint (npcs.csv), and the mana that the battle has: the player's (the earthquake is equipped)
            Assert.True(attackObjects("AttackGUI/AttackHints").gameObject.activeInHierarchy);
            Assert.Equal("Hint", text("AttackGUI/AttackHints/HintText/HintHeader"));
            Assert.Equal("Destroy the cannon first.", text("AttackGUI/AttackHints/HintText"));
            ResourceManager resources = DataPersistent.Instance.getMainPlayer().getResourceManager();
            Assert.True(attackObjects("AttackGUI/ManaCounter").gameObject.activeInHierarchy);
            Assert.True(resources.getCurrentValue(EResource.MANA) > 0);
            Assert.Equal(resources.getCurrentValue(EResource.MANA) + "/" + resources.getMaxValue(EResource.MANA), text("AttackGUI/ManaCounter/Text"));
            Assert.False(attackObjects("AttackGUI/SpawnHints").gameObject.activeSelf);   // from level 3 on, no spawn hint
            Assert.False(attackObjects("ScoutUnitsButtons").gameObject.activeSelf);

            // a tap on the archers (their switch icon shows) opens the boxes: the guardians (level 2, 20 of them fill the camp)
            AttackItemButton archers = attackBar().Buttons[0];
            Assert.Equal(TID.TID_ARCHER, archers.atkItem.getTID());
            Assert.True(archers.SwitchIcon.activeSelf);
            Transform boxes = attackObjects("AttackItemBoxes");
            Assert.False(boxes.gameObject.activeSelf);
            archers.OnPointerClick(new PointerEventData(null));
            Assert.True(boxes.gameObject.activeSelf);
            List<Transform> shown = new List<Transform>();
            foreach (Transform box in boxes.Find("ContentList"))
                if (box.gameObject.activeSelf) shown.Add(box);
            Assert.Single(shown);
            Assert.Equal("x20", shown[0].Find("Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("2", shown[0].Find("Bg/LevelText").GetComponent<TextMeshProUGUI>().text);

            // the guardians' box: the item is theirs, the boxes close, the army camp keeps them (sent to the server)
            shown[0].Find("WhiteImage").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(TID.TID_FOOTMAN, archers.atkItem.getTID());
            Assert.Equal(2, archers.atkItem.getLevel());
            Assert.Equal("x20", archers.AmountText.text);
            Assert.False(boxes.gameObject.activeSelf);
            Assert.True(TestGame.runUntil(() => { lock (requests) return requests.Contains("POST /cmd/ChangeDefenseArmyTid -> 200"); }));
            game.server.Log = null;

            // the guardians dragged onto the map start the battle; the hint fades out from ATTACK_HINT_DELAYED_TIME (2.5 s) on
            PointerEventData finger = new PointerEventData(null) { pointerId = 0, position = new Vector2(100f, 20f) };
            archers.OnBeginDrag(finger);
            finger.position = Camera.main.WorldToScreenPoint(new Point(36, 110).gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE));
            archers.OnDrag(finger);
            TestGame.frames(1);
            archers.OnEndDrag(finger);
            Assert.True(battle().isBattleStarted());
            Assert.True(me().getEntitties().getUnits().TrueForAll(u => u.unitModel.TID == TID.TID_FOOTMAN));
            CanvasGroup hint = attackObjects("AttackGUI/AttackHints").GetComponent<CanvasGroup>();
            TestGame.frames(120);
            Assert.Equal(1f, hint.alpha);
            TestGame.frames(180);
            Assert.Equal(0f, hint.alpha);
        }
    }

    [Fact]
    public void theScoutListsThePlayersOwnTroopsAndSpells()
    {
        using (TestGame game = new TestGame())
        {
            Rival rival = new Rival(game, "Scouted");
            Assert.True(game.bootPastTheTutorial());

            // the scout button of the rival's row in the ranks' top players
            GUIManager gui = SingletonMono<GUIManager>.Instance;
            Assert.True(TestGame.runUntil(() => gui.getGUIDialogContent(GUIManager.EDialogs.RankDialog) != null));
            Assert.True(gui.openDialog(GUIManager.EDialogs.RankDialog));
            Transform tab = gui.getGUIDialogContent(GUIManager.EDialogs.RankDialog).transform.Find("Content/TabTopPlayers");
            GUIRankPlayerInfo entry = null;
            Assert.True(TestGame.runUntil(() =>
            {
                foreach (GUIRankPlayerInfo info in tab.Find("Bot/Scroll/Content").GetComponentsInChildren<GUIRankPlayerInfo>())
                    if (info._playerName.text == rival.name) entry = info;
                return entry != null;
            }));
            entry.GetComponent<Button>().onClick.Invoke();
            tab.GetComponent<GUIRankTabTopPlayers>().Scout();
            Assert.True(TestGame.runUntil(() => SingletonMono<SceneManager>.Instance.isScout() && battle() != null
                && battle().getBattleState() == BattleController.BattleState.PreBattle, 30));

            // the player's own troops (his attack units: 10 guardians of level 2, 5 archers) and spells (the earthquake, its
            // mana cost), the last first; the battle's pieces hide
            Transform list = attackObjects("ScoutUnitsButtons");
            Assert.True(list.gameObject.activeSelf);
            SpawnUnitButton[] troops = list.Find("SquadsScroll/Squads").GetComponentsInChildren<SpawnUnitButton>();
            Assert.Equal(new[] { "X5", "X10" }, System.Array.ConvertAll(troops, b => b.transform.Find("Text").GetComponent<TextMeshProUGUI>().text));
            Assert.Equal(new[] { "1", "2" }, System.Array.ConvertAll(troops, b => b.transform.Find("LevelText").GetComponent<TextMeshProUGUI>().text));
            SpawnSpellButton spell = Assert.Single(list.Find("Spells").GetComponentsInChildren<SpawnSpellButton>());
            Assert.Equal("2", spell.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("1", spell.transform.Find("LevelText").GetComponent<TextMeshProUGUI>().text);
            Assert.False(attackObjects("AttackGUI/AttackHints").gameObject.activeSelf);
            Assert.False(attackObjects("AttackGUI/ManaCounter").gameObject.activeSelf);
            Assert.False(attackObjects("AttackItemBoxes").gameObject.activeSelf);
        }
    }
}
