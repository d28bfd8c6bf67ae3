/*
 * The player's resources and counters, in ResourceManager's slot order. The four loot resources
 * (GOLD, FOOD, MANA, STONES) come first after GEMS because loaders index small arrays by them.
 * SIZE is the count, and the "no resource" answer of lookups.
 */
public enum EResource
{
	GEMS,
	GOLD,
	FOOD,
	MANA,
	STONES,
	EXPERIENCE,
	ENERGY,
	POBLATION,
	HERO_POBLATION,
	BUILDER,
	ELIXIR,
	COINS,
	SIZE
}
