/// <summary>
/// Tracks which pre-attack checks still apply; every flag starts true. check throws
/// MyShieldException when the shield flag is set and the player has a shield. It then, while
/// ResourcesSpent is set, charges attackCost in gold and clears that flag, so a retry does not
/// charge again. The shield test runs first, so a shield prompt leaves gold untouched. check reads
/// only the Shield and ResourcesSpent flags.
/// </summary>
public class PreAttackRequisites {

        public enum Key { ResourcesSpent, Shield, FullArmy, FullMana, Len }
        private bool[] flags;
        private int attackCost;

        #region Constructors
        public PreAttackRequisites() :this(0) {
        }
        public PreAttackRequisites(int attackCost) {
            flags = new bool[(int)Key.Len];
            init(attackCost);
        }
        #endregion
        public void init(int attackCost) {
            for (int i = 0; i < (int)Key.Len; i++) {
                flags[i] = true;
            }
            this.attackCost = attackCost;
        }

        public void setCost(int attackCost) {
            this.attackCost = attackCost;
        }

        public void setFlag(Key key, bool value) {
            flags[(int)key] = value;
        }

        public void check() {
            Player p = DataPersistent.Instance.getMainPlayer();

            #region Check request
            if (flags[(int)Key.Shield] && ActionConstraints.hasShield(p)) {
                throw new EvtaDor.Exceptions.MyShieldException();
            }


            if (flags[(int)Key.ResourcesSpent]) {
                p.getResourceManager().modifyCurrentValueThrowException(EResource.GOLD, -attackCost);
                flags[(int)Key.ResourcesSpent] = false;
            }
            #endregion
        }
    }
