/// <summary>
/// Housing-space contract: canHoldHousingSpace tests an int amount, addHousingSpace adds one, and
/// getHousingSpaceAvaliable returns an int.
/// </summary>
public interface HousingSpaceHolder
{
	bool canHoldHousingSpace (int hs);
	void addHousingSpace (int hs);
	int getHousingSpaceAvaliable ();
}
