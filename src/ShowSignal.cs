/// <summary>
/// Callback taking a single boolean that says whether to show.
/// </summary>
public delegate void ShowSignal(bool show);
