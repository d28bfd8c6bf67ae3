/// <summary>
/// Untyped iterator contract: check hasNext before calling next, whose object result the caller has
/// to cast.
/// </summary>
public interface IIterator
{
	bool hasNext ();

	object next ();
}
