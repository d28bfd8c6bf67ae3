/// <summary>
/// Parameterless, void-returning delegate type that carries no data to its handlers.
/// </summary>
public delegate void RemoveTrigger ();
