/// <summary>
/// Production contract: items are added or removed by TID, with queries for the current unit,
/// amounts, progress and remaining time.
/// </summary>
public interface IProducer
{
	void AddItem (TID tid);

	void removeItem (TID tid);

	TID getCurrentUnit ();

	int getProductionAmount ();

	int getProductionMaxAmount ();

	float getProductionTimePorcentage ();

	float getProductionRemainingTime ();

	bool isProducing ();

}
