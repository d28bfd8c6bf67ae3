/*
 * Shows an icon of the element a research lab is researching. init runs only once: it sets
 * visibility from isResearchingOn, clones the child UnitImage into a sibling named HeroImage, and
 * positions the icon. Listeners are registered only for the two research lab TIDs. The lab's
 * register and unregister hooks attach and detach start, pause and finish handlers. Start puts the
 * sprite into HeroImage for heroes or into UnitImage otherwise, then shows the icon; pause toggles
 * it, and finish hides it. Scene loads re-check the state. OnDestroy detaches everything unless
 * the application is reloading or quitting.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDResearchLabResearchImage : BHUD
{
  private bool _initialized = false;
  private ResearchLab _researchBuilding;

  public override void init()
  {
    // Guards against a second init, which would clone UnitImage into another HeroImage.
    if (_initialized)
      return;

    base.init();
    _initialized = true;

    // The as-cast gives null for a non-lab entity. That skips the visibility decision, but the
    // image is still duplicated and positioned.
    _researchBuilding = _bmEntity as ResearchLab;

    if (_researchBuilding != null)
    {
      bool isResearching = _researchBuilding.isResearchingOn();
      if (isResearching)
      {
        show();
      }
      else
      {
        hide();
      }
    }

    duplicateImage();
    setPositionInMiddleTop();
  }

  private void duplicateImage()
  {
    Transform heroImageTransform = transform.Find("UnitImage");
    // transform.Find returns null when there is no UnitImage child, and Instantiate then fails.
    // The clone is created without a parent and attached on the next line.
    RectTransform heroImageRectTransform = Instantiate(heroImageTransform).GetComponent<RectTransform>();
    heroImageRectTransform.SetParent(transform);
    // SetParent keeps the world transform by default, so the local scale is copied back from the
    // source to match it.
    heroImageRectTransform.localScale = heroImageTransform.localScale;
    heroImageRectTransform.name = "HeroImage";

    // Bottom-center pivot and anchors, lifted 0.065 units and sized 0.6 by 0.6, place the hero
    // picture at the bottom middle of this element.
    heroImageRectTransform.pivot = new Vector2(0.5f, 0f);
    heroImageRectTransform.anchorMin = new Vector2(0.5f, 0f);
    heroImageRectTransform.anchorMax = new Vector2(0.5f, 0f);
    heroImageRectTransform.anchoredPosition = Vector2.up * 0.065f;
    heroImageRectTransform.sizeDelta = Vector2.one * 0.6f;

  }

  protected override void registerAllListeners()
  {
    if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB ||
        _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
    {
      // The cast relies on the TID check above; any other building registers nothing here.
      ResearchLab researchBuilding = (ResearchLab)_bmEntity;
      researchBuilding.OnRegisterListenersHandler += onRegisterListenersHandler;
      researchBuilding.OnUnRegisterListenersHandler += onRemoveListenersHandler;
      SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
      // Calling the register handler right away means a lab that is already researching shows its
      // icon without waiting for an event.
      onRegisterListenersHandler();
    }
  }

  private void onBattleMapLoaded(GameScene newScene)
  {
    ResearchLab researchBuilding = (ResearchLab)_bmEntity;
    if (researchBuilding.isResearchingOn())
    {
      // The planner is looked up only to satisfy the signature; onResearchStart does not use it.
      TimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(researchBuilding.getTimePlanningID());
      TID tid = researchBuilding.getElementResearching().getTID();
      onResearchStart(tid, timePlanner);
    }
    else
    {
      hide();
    }
  }

  private void onRegisterListenersHandler()
  {
    // Removing first keeps repeated register calls from attaching the same handlers twice.
    // Removing a delegate that is not subscribed has no effect in C#.
    onRemoveListenersHandler();

    ResearchLab researchBuilding = (ResearchLab)_bmEntity;
    researchBuilding.OnResearchStart += onResearchStart;
    researchBuilding.OnResearchPause += onResearchPause;
    researchBuilding.OnResearchFinish += onResearchFinish;

    if (researchBuilding.isResearchingOn())
    {
      TimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(researchBuilding.getTimePlanningID());
      TID tid = researchBuilding.getElementResearching().getTID();
      onResearchStart(tid, timePlanner);
    }
  }

  private void onRemoveListenersHandler()
  {
    ResearchLab researchBuilding = (ResearchLab)_bmEntity;
    researchBuilding.OnResearchStart -= onResearchStart;
    researchBuilding.OnResearchPause -= onResearchPause;
    researchBuilding.OnResearchFinish -= onResearchFinish;
  }

  private void onResearchStart(TID tid, TimePlanner planner)
  {
    // setImage ignores tid and reads the researched element from the lab cached during init.
    setImage(tid);
    show();
  }

  private void onResearchPause(bool pause)
  {
    if (pause)
    {
      hide();
    }
    else
    {
      show();
    }
  }

  private void onResearchFinish()
  {
    hide();
  }

  public override void setPositionInMiddleTop()
  {
    base.setPositionInMiddleTop();
    // Shifts the icon one world unit to the left of the base top-middle position.
    transform.position += Vector3.right * -1f;
  }

  private void setImage(TID tid)
  {
    ICommonModel model = _researchBuilding.getElementResearching();
    Sprite sprite = model.getUISprite();

    // Only one of the two children is active at a time; the hero check on the researched element
    // decides which one gets the sprite.
    if (TIDExtensions.isHero(model.getTID()))
    {
      transform.Find("UnitImage").gameObject.SetActive(false);
      transform.Find("HeroImage").gameObject.SetActive(true);
      transform.Find("HeroImage").GetComponent<Image>().sprite = sprite;
    }
    else
    {
      transform.Find("HeroImage").gameObject.SetActive(false);
      transform.Find("UnitImage").gameObject.SetActive(true);
      transform.Find("UnitImage").GetComponent<Image>().sprite = sprite;
    }


  }

  private void OnDestroy()
  {
    // During a reload or quit, cleanup is skipped, so the SceneManager singleton is not touched.
    if (GameApplication.reLoading || GameApplication.quitting)
      return;

    onRemoveListenersHandler();
    ResearchLab researchBuilding = (ResearchLab)_bmEntity;
    researchBuilding.OnRegisterListenersHandler -= onRegisterListenersHandler;
    researchBuilding.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
    SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
  }
}
