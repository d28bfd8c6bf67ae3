public class DeadCharacter : BattleMapGameEntity { }
