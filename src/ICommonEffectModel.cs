/// <summary>
/// Supplies effect names as strings for attack, hit, die, pick-up, placing, appear, destroy and
/// traveling.
/// </summary>
public interface ICommonEffectModel
{
	string getAttackEffect ();

	string getHitEffect ();

	string getDieEffect ();
	
	string getPickUpEffect ();
	
	string getPlacingEffect ();
	
	string getAppearEffect ();
	
	string getDestroyEffect ();
	
	string getTravelingEffect ();
}
