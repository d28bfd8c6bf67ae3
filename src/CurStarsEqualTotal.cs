/// <summary>
/// Handler signature with no parameters and no result, only a signal.
/// </summary>
public delegate void CurStarsEqualTotal();
