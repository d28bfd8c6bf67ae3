/*
 * A Storage that also records which resource it holds; it starts empty.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class StorageType : Storage
{
    private EResource res;

    public StorageType(EResource res, ObscuredInt max) : base(max)
    {
        this.res = res;
    }

    public EResource getResType()
    {
        return res;
    }
}
