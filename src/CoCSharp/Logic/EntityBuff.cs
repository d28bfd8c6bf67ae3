/*
 * Abstract buff tied to a parent battle entity, which ResetBuff clears; derived types supply an ID
 * and a per-tick Tick update.
 */
namespace CoCSharp.Logic
{
    public abstract class EntityBuff
    {
        internal BattleMapGameEntity _parent;

        public BattleMapGameEntity Parent
        {
            get
            {
                return _parent;
            }
        }

        protected internal abstract int ID { get; }

        protected internal abstract void Tick(int ctick);

        protected internal virtual void ResetBuff()
        {
            _parent = null;
        }
    }
}
