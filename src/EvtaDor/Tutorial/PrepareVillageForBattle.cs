/*
 * Sets up a scripted battle. It creates an attacker player, registers it in DataPersistent, and
 * gives it one unit group of the given type, count and level plus fresh support, spell, hero,
 * resource and mana systems. It then builds a BattleManager on the BattleMap, initialises its
 * tutorial attack mode and switches the scene to attack.
 */
using UnityEngine;

namespace EvtaDor.Tutorial {
    public class PrepareVillageForBattle {
        public PrepareVillageForBattle(TID typeUnit, int numberUnits, int level) {
            loadAttacker(typeUnit, numberUnits, level);
            loadBattleManager();
        }

        public void loadAttacker(TID typeUnit, int numberUnits, int level) {
            Player attacker = new Player(1);
            Singleton<DataPersistent>.Instance.setPlayer(attacker);
            Singleton<DataPersistent>.Instance.setAttacker(attacker.getPlayerId());

            AttackSys attackSys = new AttackSys(attacker);

            //Unidades
            attackSys.getContainer().addUnitsInFirstGroupOfType(typeUnit, level, numberUnits);

            attacker.setAttackSys(attackSys);

            attacker.setSupportSys(new SupportSys());
            attacker.setSpellEquipped(new SpellEquipped());
            attacker.setHerosEquipped(new HerosEquipped());
            attacker.setResourceManager(new ResourceManager());
            attacker.setManaSys(new ManaSys(attacker));
        }

        private void loadBattleManager() {
            BattleMap world = SingletonMono<BattleMap>.Instance;
			BattleManager battleManager = new BattleManager(world);
            world.setBattleManager(battleManager);
            // The cast throws InvalidCastException if the manager's mode is not a
            // BattleAttackTutMode.
            BattleAttackTutMode attack = (BattleAttackTutMode)battleManager.getBattleMode();
            attack.init();

			world.setSceneMode (EScene.Attack);
        }
    }
}
