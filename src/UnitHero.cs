/*
 * Hero unit that forwards combat and lifecycle moments to an ability system. Spawning, being hit,
 * death, hits on a target, kills and target deaths each raise an AbilityEvent next to the base
 * Unit behavior. heroUpdate ticks the ability system and recycle tears it down. The init override
 * always throws, so a hero cannot be set up through init.
 */
using UnityEngine;
using EvtaDor.Abilities;
using System;

public class UnitHero : Unit
{

     protected byte heroHpBarId;

     public override bool init (BattleMap world, Player p, UnitModel unitModel, CombatRangeBehavior combatRangeBehavior, IUnitSearchTerminationPolices unitSearchTerminationPolices, Weapon defaultWeapon, int hitPoints, bool atkRole, bool readyForBattle, int id)
     {
          throw new Exception ("We dont want heros in this Version");
     }

     public void heroUpdate (float dt)
     {
          abilitySys.Update ();
     }

     public override void spawn (Point cell)
     {
          base.spawn (cell);
          // Only a battle-ready hero binds its HP bar and raises OnSpawn.
          if (readyForBattle)
          {
               hpBar.init (this);
               abilitySys.abilityEvent (AbilityEvent.OnSpawn);
          }
     }

     protected override void takeHitPoints (int val, int senderId)
     {
          base.takeHitPoints (val, senderId);
          abilitySys.abilityEvent (AbilityEvent.OnGetHit);
     }

     protected override void onDeath ()
     {
          base.onDeath ();
          abilitySys.abilityEvent (AbilityEvent.OnDeath);
     }

     protected override void shoot ()
     {
          if (targSys.isTargetPresent ())
          {
               // OnFirstHit fires once per target, when the weapon system reports this is the
               // first shot at that ID. OnHit fires on every shot, and both events are raised
               // before the base shot runs.
               bool firstTimeShotInitiator = weaponSys.shootingHimForTheFirstTime (targSys.getTarget ().getID ());
               if (firstTimeShotInitiator)
                    abilitySys.abilityEvent (AbilityEvent.OnFirstHit);
               abilitySys.abilityEvent (AbilityEvent.OnHit);
          }
          base.shoot ();
     }

     protected override void doMirrorDamage (int hp, int senderId)
     {
          base.doMirrorDamage (hp, senderId);

          // Raises the same first-hit and hit events as shoot, but after the base mirror damage
          // has been applied.
          if (targSys.isTargetPresent ())
          {
               bool firstTimeShotInitiator = weaponSys.shootingHimForTheFirstTime (targSys.getTarget ().getID ());
               if (firstTimeShotInitiator)
                    abilitySys.abilityEvent (AbilityEvent.OnFirstHit);
               abilitySys.abilityEvent (AbilityEvent.OnHit);
          }
     }

     public override void recycle ()
     {
          base.recycle ();
          abilitySys.Reset ();
          // abilitySys is null after this, so a new one must be assigned before heroUpdate or any
          // event hook runs again.
          abilitySys = null;
     }

     public byte getHeroHPBarId ()
     {
          return heroHpBarId;
     }

     public override bool handleMessage (Telegram msg)
     {
          return base.handleMessage (msg);
     }

     protected override bool Msg_YouKillMe (Telegram msg)
     {
          bool __value = base.Msg_YouKillMe (msg);

          // get the sender
          BattleMapGameEntity __sender = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID (msg.sender);
          // The sender id from the telegram is resolved through EntityManager and passed along
          // with OnTargetKill; the base result is returned unchanged.
          abilitySys.abilityEvent (AbilityEvent.OnTargetKill, __sender);
          return __value;
     }

     protected override void myTargetHasDied (BattleMapGameEntity target)
     {
          base.myTargetHasDied (target);
          abilitySys.abilityEvent (AbilityEvent.OnTargetDeath, target);
     }

}
