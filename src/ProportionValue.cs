/*
 * A value with the weight it has in a random choice among several (see ProportionValue.Create and
 * ProportionValue.ChooseByRandom).
 */
public class ProportionValue<T>
{
	public double Proportion { get; set; }
	public T Value { get; set; }
}

/// <summary>
/// Weighted random choice: each value is picked with its proportion of the sum of all weights.
/// </summary>
public static class ProportionValue
{
	public static ProportionValue<T> Create<T>(double proportion, T value)
	{
		ProportionValue<T> item = new ProportionValue<T>();
		item.Proportion = proportion < 0 ? 0 : proportion;
		item.Value = value;
		return item;
	}

	public static T ChooseByRandom<T>(System.Collections.Generic.IList<ProportionValue<T>> collection)
	{
		if (collection == null || collection.Count == 0)
		{
			return default(T);
		}

		double total = 0;
		for (int i = 0; i < collection.Count; i++)
		{
			total += collection[i].Proportion;
		}

		if (total <= 0)
		{
			return collection[UnityEngine.Random.Range(0, collection.Count)].Value;
		}

		double roll = UnityEngine.Random.value * total;
		double cumulative = 0;
		for (int i = 0; i < collection.Count; i++)
		{
			cumulative += collection[i].Proportion;
			if (roll < cumulative)
			{
				return collection[i].Value;
			}
		}
		return collection[collection.Count - 1].Value;
	}
}
