/*
 * Ties the cards of a chest to the research that unlocks them. A soldier's gear is its own card: the research that
 * a card of a unit or a spell needs is the research of that unit or spell, so the TID given is the TID answered.
 */
public class TroopsAndGearsManager : Singleton<TroopsAndGearsManager>
{
	// The research TID (as an int) that the card of the soldier tid needs
	public int getTIDSlodierGear(int tid)
	{
		return tid;
	}
}
