using UnityEngine;

public class ResearchLabTimeFinish : TimePlanner.ITimePlannerComplete {
    bool isSpecialResearchLab;
    public ResearchLabTimeFinish(bool isSpecialResearchLab) {
        this.isSpecialResearchLab = isSpecialResearchLab;
    }

    public void onTimeComplete() {
        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            ResearchLab rL = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(isSpecialResearchLab ? TID.BUILDING_RESEARCH_LAB_TALENTS : TID.BUILDING_RESEARCH_LAB);
            rL.finishResearch(false,0);
        }
    }
}
