namespace EvtaDor.Quality
{
	public enum EQuality
	{
		// important that these are ascending as this is how
		// the league system uses it
		Common,
		Rare,
		Epic,
		Legendary,
		Size		
	}
}
