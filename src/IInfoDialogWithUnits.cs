/// <summary>
/// Contract for dialogs that can remove a unit identified by its TID and level.
/// </summary>
public interface IInfoDialogWithUnits
{
	void removeUnit (TID tid, int level);
}
