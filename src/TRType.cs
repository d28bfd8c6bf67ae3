/*
 * The kind of card a model is (ICommonModelExtensions.getType): a trained troop (UnitType "Attack"), a unit that
 * comes only as a card (a hero, a monster or a unit that a spell spawns), a spell, or none of these (buildings,
 * traps and the rest).
 */
public enum TRType
{
	NONE,
	TROOP,
	CARD,
	SPELL
}
