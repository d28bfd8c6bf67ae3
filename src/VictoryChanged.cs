/// <summary>
/// Callback shape that takes one bool, the new victory state, and returns nothing.
/// </summary>
public delegate void VictoryChanged(bool victory);
