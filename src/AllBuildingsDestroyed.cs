/// <summary>
/// Callback type with no arguments and no result, so a handler learns only that the event fired.
/// </summary>
public delegate void AllBuildingsDestroyed();
