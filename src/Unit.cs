public class Unit : BattleMapGameEntity { }
