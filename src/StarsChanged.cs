/// <summary>
/// Callback receiving two star counts, current and incremented, returning nothing.
/// </summary>
public delegate void	StarsChanged( int curStars , int incrementedStars );
