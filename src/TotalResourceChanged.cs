/// <summary>
/// Callback told which resource changed, with the amount passed alongside it.
/// </summary>
public delegate void TotalResourceChanged(EResource resource, int amount);
