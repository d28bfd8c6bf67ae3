/*
 * Sets up a defense that starts inactive and, in attack, replay or scout scenes, shows its maximum
 * range once the battle map scene has loaded; canSpawnSpellAt then decides whether a spell may be
 * placed at a cell.
 */
using UnityEngine;

public class AntiMagicDefenseBuilding : DefenseBuilding
{
    public override void initDefense()
    {
        base.initDefense();

        stateMachine.setCurrentState(InactiveState.Instance);

        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay() ||
            SingletonMono<SceneManager>.Instance.isScout())
        {
            // The handler removes itself after its first call, so the range is shown once per
            // init.
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += handleOnBattleMapSceneWasLoadeded;
        }
    }

    protected override void desactivateDefense()
    {
        base.desactivateDefense();

        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay() ||
                SingletonMono<SceneManager>.Instance.isScout())
        {
            // Unsubscribing here covers a defense deactivated before the scene load fired;
            // removing a handler that is not attached to a C# event does nothing.
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= handleOnBattleMapSceneWasLoadeded;
            maxRange.Hide();
        }
    }

    private void handleOnBattleMapSceneWasLoadeded(GameScene gameScene)
    {

        maxRange.Show();
        maxRange.Color = ColorExtensions.AntiMagicRangeColor;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= handleOnBattleMapSceneWasLoadeded;
    }

    public bool canSpawnSpellAt(Point p)
    {
        // True only while the defense is active and the 1x1 cell p is not detectable within
        // AttackRange of the building's footprint.
        return defenseActive == true && sensoryMem.getCombatRangeBehavior().isTargetDetectable(getBlockingPivotCell(), cellsCollW, cellsCollH, p, 1, 1, buildingModel.AttackRange) == false;
    }

    protected override bool setSelected(bool selected)
    {
        base.setSelected(selected);

        if (SingletonMono<SceneManager>.Instance.isScout())
        {
            maxRange.Show();
        }

        return true;
    }
}
