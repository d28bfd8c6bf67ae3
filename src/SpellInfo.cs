/// <summary>
/// Pairs a spell TID with a mutable level that defaults to 0; setLevel overwrites the level and
/// levelUp adds one.
/// </summary>
public class SpellInfo 
{
    private TID _tid;
    private int _level;

    public SpellInfo(TID tid, int level = 0)
    {
        _tid = tid;
        _level = level;
    }

    public void setLevel(int level)
    {
        _level = level;
    }

    public void levelUp()
    {
        _level++;
    }

    public TID getTID()
    {
        return _tid;
    }

    public int getLevel()
    {
        return _level;
    }
}
