/// <summary>
/// Handler signature receiving a resource kind and an integer amount.
/// </summary>
public delegate void CurResourceChanged(EResource resource, int amount);
