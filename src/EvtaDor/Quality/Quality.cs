namespace EvtaDor.Quality
{
	/// <summary>
	/// The quality of a chest or a card as an object: one shared instance per EQuality value, got
	/// with Quality.get. The index is the position of the value in EQuality (Common is 0), which
	/// the league tables use to pick what goes with each quality.
	/// </summary>
	public class Quality
	{
		private static Quality[] qualities;

		private readonly EQuality type;

		private Quality(EQuality type)
		{
			this.type = type;
		}

		public static Quality get(EQuality type)
		{
			if (qualities == null)
			{
				qualities = new Quality[(int)EQuality.Size];
				for (int i = 0; i < qualities.Length; i++)
				{
					qualities[i] = new Quality((EQuality)i);
				}
			}

			int index = (int)type;
			if (index < 0 || index >= qualities.Length)
			{
				throw new System.ArgumentOutOfRangeException("type", type, "not a quality");
			}

			return qualities[index];
		}

		public EQuality getType()
		{
			return type;
		}

		public int getIndex()
		{
			return (int)type;
		}

		public override string ToString()
		{
			return type.ToString();
		}
	}
}
