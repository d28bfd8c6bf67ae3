/*
 * When a dragged unit item pauses over the board, places pulsing skull icons above the defender's
 * active defenses and living traps that can hit that unit. The skulls are removed when the drag
 * resumes, is cancelled, or the battle map scene starts loading. Threats are sorted into three
 * danger buckets. At most one of the first two buckets is shown, the higher one winning, while the
 * third is shown whenever it is non-empty. Every spawned skull is kept in skullList so endDrag can
 * stop its animation and destroy it. The subscriptions made in Awake are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

namespace Daldevo.CompactVersion
{
    //this script displays skulls next to the defenses and traps that threaten the dragged unit
    public class AttackEnvirorment : MonoBehaviour
    {
        public SpriteRenderer map0;
        public SpriteRenderer map1;
        public GameObject skullRef;
        public GameObject skullRef2;
        /// <summary>
        /// Holds every skull created since the last endDrag; endDrag destroys all of them and
        /// empties the list.
        /// </summary>
        public List<GameObject> skullList;

        public Image lowerLeft;
        public Image botLeft;
        public Image totLeft;
        public Image topRight;

        public static readonly Color BlackColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public const int kColorActionTag = 2093678593;

        void Awake()
        {
            SingletonMono<GlobalAttackState>.Instance.OnAGlobalAttackEvent += HandleOnAGlobalAttackEvent;

            // Replacing the list here drops any entries assigned in the inspector.
            skullList = new List<GameObject>(10);

            //to remove the skulls beside the buildings when the battle map scene starts loading
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += SceneManager_Instance_OnBattleMapSceneStartLoading;
        }

        private void SceneManager_Instance_OnBattleMapSceneStartLoading(GameScene newScene)
        {
            endDrag();
        }

        private void HandleOnAGlobalAttackEvent(GlobalAttackState item, WLEventType eventType)
        {
            // DragPauseOn shows skulls, DragPauseOff and CancelDrag both clear them, and other
            // events are ignored.
            switch (eventType)
            {
                case WLEventType.DragPauseOn:
                    beginDrag(item);
                    break;
                case WLEventType.DragPauseOff:
                case WLEventType.CancelDrag:
                    endDrag();
                    break;
                default:
                    break;
            }
        }

        //shows the skulls when a unit item is dragged over the board
        public void beginDrag(GlobalAttackState item)
        {
            AttackItem atkItem = item.AttackItem;
            // Only unit items get skulls; for any other item kind the board is left unchanged.
            if (!atkItem.IsUnitItem())
            {
                return;
            }

            UnitModel unitModel = (UnitModel)atkItem.getModel();
            List<DefenseBuilding> defenseBuildings = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getDefBuildings();
            List<Trap> traps = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getTraps();
            // The buckets are indexed by danger level minus one: level 1 goes to index 0, level 2
            // to index 1, and level 3 to index 2. Traps go to index 2 whatever their level.
            List<BattleMapGameEntity>[] skullListDef = new List<BattleMapGameEntity>[3];
            skullListDef[0] = new List<BattleMapGameEntity>(5);
            skullListDef[1] = new List<BattleMapGameEntity>(5);
            skullListDef[2] = new List<BattleMapGameEntity>(5);

            //place skulls on defenses
            for (int i = 0; i < defenseBuildings.Count; i++)
            {
                if (defenseBuildings[i].isDefenseActive())
                {
                    BuildingModel buildingModel = defenseBuildings[i].buildingModel;
                    // A defense threatens the unit only when it targets the unit's layer. For
                    // example, a defense with AirTargets true and GroundTargets false matches a
                    // flying unit but not a ground unit.
                    bool hit = (buildingModel.AirTargets && unitModel.IsFlying == true) ||
                        (buildingModel.GroundTargets && unitModel.IsFlying == false);
                    if (hit)
                    {
                        int dl = unitModel.dangerLevel(buildingModel.TID);
                        // A danger level of 0 or below places no skull for that defense.
                        if (dl > 0)
                        {
                            skullListDef[dl - 1].Add(defenseBuildings[i]);
                        }
                    }
                }
            }

            for (int i = 0; i < traps.Count; i++)
            {
                if (traps[i].isAlive())
                {
                    TrapModel trapModel = traps[i].trapModel;
                    bool hit = (trapModel.AirTrigger && unitModel.IsFlying == true) ||
                        (trapModel.GroundTrigger && unitModel.IsFlying == false);
                    if (hit)
                    {
                        int dl = unitModel.dangerLevel(trapModel.TID);
                        if (dl > 0)
                        {
                            // Traps with any positive danger level share index 2 with level-3
                            // defenses.
                            skullListDef[2].Add(traps[i]);
                        }
                    }
                }
            }

            // Level-2 defenses hide level-1 ones: if any level-2 defense exists, level-1 defenses
            // get no skull.
            if (skullListDef[1].Count > 0)
            {
                putIcon(skullListDef[1], skullRef);
            }
            else if (skullListDef[0].Count > 0)
            {
                putIcon(skullListDef[0], skullRef);
            }

            // The third bucket is shown independently of which of the first two was chosen.
            if (skullListDef[2].Count > 0)
            {
                putIcon(skullListDef[2], skullRef);
            }
        }

        private void putIcon(List<BattleMapGameEntity> skullListDef, GameObject prefab)
        {
            for (int i = 0; i < skullListDef.Count; i++)
            {
                GameObject extraCover = GameObject.Instantiate(prefab);
                // The entity needs a child named "Sprite" with a SpriteRenderer, whose sprite top
                // edge sets the base height.
                SpriteRenderer sprite = skullListDef[i].transform.Search("Sprite").GetComponent<SpriteRenderer>();
                extraCover.transform.position = new Vector3(0, sprite.sprite.bounds.max.y, 0) + sprite.transform.position;
                // The skull is lifted by half its own height plus 0.1. For example, with the
                // sprite at y 2, a bounds top of 1.5 and a skull 0.6 tall, the skull ends up at y
                // 2 + 1.5 + 0.3 + 0.1 = 3.9.
                extraCover.transform.position += new Vector3(0, extraCover.GetComponent<SpriteRenderer>().sprite.bounds.size.y / 2 + 0.1f, 0);

                // Each skull gets its own endless scale animation, which runs until endDrag
                // removes it.
                CCAction action = ActionAnimLibrary.selectScaleUpDownActionForEver();

                Singleton<CCActionManager>.Instance.AddAction(action, extraCover.transform, false);

                skullList.Add(extraCover);
            }
        }

        public void endDrag()
        {
            for (int i = 0; i < skullList.Count; i++)
            {
                // Actions targeting both the transform and the SpriteRenderer are removed before
                // the object is destroyed, so the action manager keeps no destroyed targets.
                Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(skullList[i].transform);
                Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(skullList[i].GetComponent<SpriteRenderer>());
                Destroy(skullList[i]);
            }

            skullList.Clear();
        }

        public void pausePc(int pc)
        {
        }

        private void OnDestroy()
        {
            // Mirrors the subscriptions made in Awake, so the singletons stop calling this
            // destroyed component.
            SingletonMono<GlobalAttackState>.Instance.OnAGlobalAttackEvent -= HandleOnAGlobalAttackEvent;
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading -= SceneManager_Instance_OnBattleMapSceneStartLoading;
        }
    }

}
