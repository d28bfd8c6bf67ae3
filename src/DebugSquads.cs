/*
 * Tracks remaining housing space for regular units and heroes separately: the counters start from
 * the configured capacities, decFoodCounter subtracts each unit's space, and reset restores both.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugSquads : SingletonMono<DebugSquads>
{
    public bool useFoodSquad = false;
    public int initalFood;
    public int initalHeroFood;
    private int foodCounter;
    private int foodHeroCounter;
    public List<DebugSquadsInfo> squads;
    public List<int> armyCampLevels;
    public int spellHouseLevel;
    public int heroAltarLevel;
    public List<DebugSquadsInfo> spells;
    public override void Awake()
    {
        base.Awake();
        // Both counters start from their configured capacities.
        foodCounter = initalFood;
        foodHeroCounter = initalHeroFood;
    }

    private void OnGUI()
    {
        if (GUIDebugMenu.debugTesting == true)
        {
            GUILayout.BeginHorizontal();
            GUI.Label(new Rect(1, 300, 20, 20), "HS:");
            // A failed parse leaves initalFood at zero, and the edited value reaches foodCounter
            // only on reset.
            int.TryParse(GUI.TextField(new Rect(41, 300, 50, 20), initalFood.ToString(), 25), out initalFood);
            GUILayout.EndHorizontal();
        }
    }

    public void decFoodCounter(UnitModel unitModel)
    {
        if (unitModel.TID.isHero())
        {
            foodHeroCounter -= unitModel.HousingSpace;
        }
        else
        {
            // There is no lower bound: with 3 left, a unit of housing space 5 leaves -2.
            foodCounter -= unitModel.HousingSpace;
        }
    }

    public int getFoodCounter(bool isHero)
    {
        return isHero ? foodHeroCounter : foodCounter;
    }

    public int getInitialFood(bool isHero)
    {
        return isHero? initalHeroFood: initalFood;
    }

    public void reset()
    {
        foodCounter = initalFood;
        foodHeroCounter = initalHeroFood;
    }
}
