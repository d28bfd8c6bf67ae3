/*
 * On completion in the village scene, finds the research lab or special research lab on the battle
 * map and calls finishResearch(false, 0); elsewhere it does nothing.
 */
using UnityEngine;

public class ResearchLabTimeFinish : TimePlanner.ITimePlannerComplete {
    bool isSpecialResearchLab;
    public ResearchLabTimeFinish(bool isSpecialResearchLab) {
        this.isSpecialResearchLab = isSpecialResearchLab;
    }

    public void onTimeComplete() {
        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            ResearchLab rL = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(isSpecialResearchLab ? TID.TID_BUILDING_SPECIAL_RESEARCH_LAB : TID.TID_BUILDING_RESEARCH_LAB);
            rL.finishResearch(false,0);
        }
    }
}
