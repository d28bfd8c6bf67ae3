/// <summary>
/// Handler signature receiving the current destroyed percentage as a float.
/// </summary>
public delegate void CurPercentageDestroyedChanged(float curPercentage);
