/*
 * A tutorial state that sets up a scripted attack on the player's village. It prepares the
 * village, recreates an archer tower for battle and spawns a number of attacker units at one
 * point. finish reverses the building change.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
	/**
	 * The Village is attacked. 
	 */
	public class TutFSMSWizardAttack : TutorialFSMState
	{
		private TID _buildingToRecreate;
		private Point _spawnPosition;
		private TID _unitToSpawn;
		private int _numberUnits;
		private int _unitLevel;

		public TutFSMSWizardAttack(UserHelperStateMachine machine, TID unitToSpawn, int numberUnits, int unitLevel,  Point spawnPosition)
			: base(machine)
		{ 
			_unitToSpawn = unitToSpawn;
			_numberUnits = numberUnits;
			_unitLevel = unitLevel;
			_spawnPosition = spawnPosition;
		}
		
		public override void init()
		{
        	Debug.Log("init TutFSMSGoblinAttack");
			// The building is fixed here rather than passed in, and finish reads this field, so
			// finish expects init to have run.
			_buildingToRecreate = TID.TID_BUILDING_ARCHER_TOWER;
		    new PrepareVillageForBattle(_unitToSpawn, _numberUnits, _unitLevel);
			new RecreateBuildingForBattle(_buildingToRecreate, true);
			Player attacker = Singleton<DataPersistent>.Instance.getAttacker();
			Unit goblin;
            UnitModel unitModel = BaseModel<UnitModel>.getByTID(_unitToSpawn, _unitLevel);
			// Each unit gets a fresh ID and spawns at the same point; a count of zero or less
			// spawns none.
			for (int i = 0; i < _numberUnits; i++)
			{
				goblin = SingletonMono<BattleMap>.Instance.create(unitModel, attacker, AdminID.getNextValidID(), true, true, true);
			    goblin.spawn(_spawnPosition);
			}
		}
		
		public override void finish()
		{
			new RecreateBuildingForBattle(_buildingToRecreate, false);
        	Debug.Log("finish TutFSMSGoblinAttack");
		}
	}
}
