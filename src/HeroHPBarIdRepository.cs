/*
 * Hands out a sequence number per TID: each call returns how often that TID was asked before, e.g.
 * 0, 1, 2, until clear restarts every TID at 0.
 */
using System.Collections.Generic;

public class HeroHPBarIdRepository
{
    private Dictionary<TID, byte> heroHPBarIdMap;

    public HeroHPBarIdRepository()
    {
        heroHPBarIdMap = new Dictionary<TID, byte>(2);
    }

    public byte getHeroHPBarId(TID tid)
    {
        byte heroHPBarId = 0;
        byte storedId;
        if (heroHPBarIdMap.TryGetValue(tid, out storedId))
        {
            heroHPBarId = storedId;
        }
        storedId++;
        heroHPBarIdMap[tid] = storedId;
        return heroHPBarId;
    }

    public void clear()
    {
        heroHPBarIdMap.Clear();
    }
}
