/*
 * The main player's mana for spells. Mana lives in the MANA resource (stored in the mana storages
 * and the town hall); the spell house makes it one unit at a time through addMana. Before an
 * attack the battle keeps how much mana there was, and how many units were still queued, to
 * work out the mana left after the battle.
 */
public class ManaSys
{
	private Player p;
	private int manaBeforeBattle;
	private int manaUnitsInQueueBeforeBattle;

	public ManaSys(Player p)
	{
		this.p = p;
	}

	/// <summary>
	/// Adds mana, up to the storage maximum. Returns the mana that did not fit.
	/// </summary>
	public int addMana(int amount)
	{
		ResourceManager resourceManager = p.getResourceManager();
		if (resourceManager == null || amount == 0)
		{
			return 0;
		}
		return resourceManager.modifyCurrentValue(EResource.MANA, amount, null);
	}

	public int getMana()
	{
		ResourceManager resourceManager = p.getResourceManager();
		return resourceManager != null ? resourceManager.getCurrentValue(EResource.MANA) : 0;
	}

	public int getMaxMana()
	{
		ResourceManager resourceManager = p.getResourceManager();
		return resourceManager != null ? resourceManager.getMaxValue(EResource.MANA) : 0;
	}

	public bool isFull()
	{
		ResourceManager resourceManager = p.getResourceManager();
		return resourceManager == null || resourceManager.isFull(EResource.MANA);
	}

	public void setManaBeforeBattle(int mana)
	{
		manaBeforeBattle = mana;
	}

	public int getManaBeforeBattle()
	{
		return manaBeforeBattle;
	}

	public void setManaUnitsInQueueBeforeBattle(int units)
	{
		manaUnitsInQueueBeforeBattle = units;
	}

	public int getManaUnitsInQueueBeforeBattle()
	{
		return manaUnitsInQueueBeforeBattle;
	}
}
