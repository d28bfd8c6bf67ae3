/// <summary>
/// Callback that receives a time value as a whole number of seconds.
/// </summary>
public delegate void TimeChanged(int sec);
