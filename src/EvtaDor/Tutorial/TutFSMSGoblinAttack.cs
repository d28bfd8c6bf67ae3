/*
 * Stages a scripted goblin attack cutscene while touch input is disabled. init prepares the
 * village, recreates an archer tower, spawns the given units in a line starting from a world
 * position, follows the last unit with the camera and hides the GUI. finish reverses these steps:
 * it hides the cutscene, recreates the tower with false, shows the GUI, re-enables touch and stops
 * the camera follow.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMSGoblinAttack : TutorialFSMState
    {
        TID _buildingToRecreate;
        TID _unitToSpawn;
        Vector3 _spawnWorldPosition;
        Point _spawnOffset;
        int _numberUnits;
        int _unitLevel;

        public TutFSMSGoblinAttack( UserHelperStateMachine machine, TID unitToSpawn, int numberUnits, int unitLevel, Vector3 spawnPosition, Point spawnOffset )
            : base( machine )
        {
            _unitToSpawn = unitToSpawn;
            _numberUnits = numberUnits;
            _unitLevel = unitLevel;
            _spawnWorldPosition = spawnPosition;
            _spawnOffset = spawnOffset;
        }

        public override void init()
        {
            _buildingToRecreate = TID.TID_BUILDING_ARCHER_TOWER;

            // block screen
            SingletonMono<TouchController>.Instance.enabled = false;

            //remove all units and buildings
            new PrepareVillageForBattle( _unitToSpawn, _numberUnits, _unitLevel );
            new RecreateBuildingForBattle( _buildingToRecreate, true );

            // spawn enemies on the map
            Player owner = Singleton<DataPersistent>.Instance.getAttacker();

            // The world position is converted to a grid cell once, and each unit is offset from
            // that cell.
            Point spawnPoint = GridExtensions.worldSpaceToGridSpace( _spawnWorldPosition , Constants.BATTLE_MAP_GRID_SPACE );
            Unit unit = null;
            UnitModel unitModel = BaseModel<UnitModel>.getByTID( _unitToSpawn, _unitLevel );
            for( int i = 0; i < _numberUnits; i++ )
            {
                unit = SingletonMono<BattleMap>.Instance.create( unitModel, owner, AdminID.getNextValidID( ), true, true, true );
                // Unit i spawns at spawnPoint plus _spawnOffset times i. With three units and an
                // offset of (1, 0), they land at spawnPoint, spawnPoint+(1,0) and
                // spawnPoint+(2,0).
                unit.spawn( spawnPoint + _spawnOffset*i );
            }

            // center in map
            Camera.main.GetComponent<TouchCameraController>().setFollow( unit.transform, 0.2f );
            Camera.main.GetComponent<TouchCameraController>().transitionZoomingToZoom( 7f, 2f, 0f );

            // show cutscene
            SingletonMono<TutorialManager>.Instance.showCutScene();
            disableAllGUI();
        }

        void disableAllGUI()
        {
            SingletonMono<TutorialManager>.Instance.hideGUIElement("GUIManager");
        }

        public override void finish()
        {
            SingletonMono<TutorialManager>.Instance.hideCutScene();
            // Recreates the tower again, this time with false.
            new RecreateBuildingForBattle( _buildingToRecreate, false );
            SingletonMono<TutorialManager>.Instance.showGUIElement( "GUIManager" );
            SingletonMono<TouchController>.Instance.enabled = true;
            Camera.main.GetComponent<TouchCameraController>().stopFollow();
        }
    }
}
