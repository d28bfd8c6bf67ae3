public abstract class BattleMapGameEntity : MapGameEntity { }
