/*
 * Hands out and takes back pooled dead-character objects. The constructor loads the prefab and
 * registers "DeadCharactersPool". create takes an object from that pool and initialises it from
 * the DeadCharacterModel named by the unit's DeadBody, giving it a fresh battle ID. free returns
 * the object to the same pool.
 */
using UnityEngine;

public class DeadCharacterFactory
{
    private BattleMap world;

    private Sprite sprite;
    private GameObject unitRef;
	private GameObject refPrefab;

    public DeadCharacterFactory(BattleMap world, Transform container)
    {
        this.world = world;
		refPrefab = Resources.Load<GameObject>("items/units/DeadCharacter");
		PoolSystem.initPrefabPool("DeadCharactersPool", refPrefab, container, 10, 0);
    }

    public DeadCharacter create(UnitModel unitModel, Player p, Vector2 pos, Utils.Orientation or, int formationId, bool captain)
    {

		DeadCharacterModel dcm = BaseModel<DeadCharacterModel>.FindByName(unitModel.DeadBody, 1);

		GameObject dcObj = PoolSystem.newObject("DeadCharactersPool");
		DeadCharacter dc = dcObj.GetComponent<DeadCharacter>();
		dc.init(dcm, unitModel, world, p, pos, or, AdminID.getNextValidUnitBattleID(), formationId, captain);

		return dc;
    }

	public void free(DeadCharacter dc)
	{
		PoolSystem.free("DeadCharactersPool", dc.gameObject);
	}
}
