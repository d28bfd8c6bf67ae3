/*
 * Hides the mana counter and its sibling BackgroundMana until the main player has researched any
 * spell unlock. This check runs after the base per-scene decision. While the counter is hidden, it
 * listens for the research lab's OnResearchFinish and reruns the check when that fires. Once an
 * unlock exists, only the background is switched on, and the counter keeps whatever state the base
 * check gave it.
 */
using UnityEngine;


public class GUISceneActivationManaCounter : GUISceneActivation
{

    

    protected override void Awake()
    {
        base.Awake();
    }

    public override void sceneLoaded(GameScene gameScene)
    {
        base.sceneLoaded(gameScene);
		if(this.gameObject.activeSelf)
		{

            if (!Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock())
            {
                // always hide Mana counter when player hasn't reasearched any spell unlock
                this.gameObject.SetActive(false);

                // Update UI when it has been researched
                ResearchLab lab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
                // If the current map has no research lab, nothing will rerun this check on
                // research completion.
                if (lab != null)
                {
                    // Remove-then-add keeps a single subscription across repeated scene loads.
                    lab.OnResearchFinish -= onResearchFinish;
                    lab.OnResearchFinish += onResearchFinish;
                }

                // Hide Background Mana
                Transform gameObject = transform.parent.Find("BackgroundMana");
                if (gameObject != null)
                {
                    gameObject.gameObject.SetActive(false);
                }
            }
            else
            {
                // Show Mana counter when the player has research a spell unlock

                // Show Background Mana
                Transform gameObject = transform.parent.Find("BackgroundMana");
                if (gameObject != null)
                {
                    gameObject.gameObject.SetActive(true);
                }
            }
        }
    }

    private void onResearchFinish()
    {
        // Update GUI 
        this.sceneLoaded(SceneManager.Instance.getCurScene());
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // The lab is looked up only when InstanceNoNCreating is non-null, and the handler is
        // removed only from the lab found at destroy time.
        if (SingletonMono<BattleMap>.InstanceNoNCreating != null)
        {
            ResearchLab lab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
            if (lab != null)
            {
                lab.OnResearchFinish -= onResearchFinish;
            }
        }
    }
}
