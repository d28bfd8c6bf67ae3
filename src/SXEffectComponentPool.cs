/*
 * Keeps one stack of idle SXEffectComponent objects per component Id, in a fixed array of 50
 * stacks built once in the static constructor. Push files a component under its own Id, and TryPop
 * takes from the stack for the requested Id, so ids outside 0..49 throw IndexOutOfRangeException.
 * TotalCount sums the stacks, and Clear empties them.
 */
using System.Collections.Generic;

/// <summary>
///  Manage an array of stacks for containing SXEffectComponent
/// </summary>
static class SXEffectComponentPool
{
    private const int PoolArraySize = 50;
    private static readonly Stack<SXEffectComponent>[] _pools;

    static SXEffectComponentPool()
    {
        _pools = new Stack<SXEffectComponent>[PoolArraySize];
        for (int i = 0; i < PoolArraySize; i++)
            _pools[i] = new Stack<SXEffectComponent>();
    }

    public static int TotalCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < PoolArraySize; i++)
                count += _pools[i].Count;
            return count;
        }
    }

    /// <summary>
    /// obj.ID must be less than 50
    /// </summary>
    public static void Push(SXEffectComponent obj)
    {
        GetPool(obj.Id).Push(obj);
    }

    public static bool TryPop(int id, out SXEffectComponent obj)
    {
        obj = null;
        // An empty stack gives false with obj null; otherwise the most recently pushed component
        // of that Id comes back.
        bool ret = GetPool(id).Count > 0;
        if (ret)
            obj = GetPool(id).Pop();
        return ret;
    }

    private static Stack<SXEffectComponent> GetPool(int id)
    {
        return _pools[id];
    }

    public static void Clear()
    {
        // Drops references only; the components' GameObjects are not destroyed.
        for (int i = 0; i < PoolArraySize; i++)
            _pools[i].Clear();
    }
}
