/// <summary>
/// Holds fourteen public boolean toggles on a component derived from
/// SingletonMono&lt;UserOptions&gt;; six start true (the first five and bShowBotHealth), and the
/// other eight default to false.
/// </summary>
public class UserOptions : SingletonMono<UserOptions>
{
     public bool bShowPathOfSelectedBot = true;
     public bool bShowOpponentsSensedBySelectedBot = true;
     public bool bShowGoalsOfSelectedBot = true;
     public bool bShowGoalAppraisals = true;
     public bool bSmoothPathsQuick = true;

     public bool bShowGraph;
     public bool bSmoothPathsPrecise;
     public bool bShowNodeIndices;
     public bool bShowBotHealth = true;
     public bool bShowTargetOfSelectedBot;
     public bool bOnlyShowBotsInTargetsFOV;
     public bool bShowWeaponAppraisals;
     public bool bShowBotIDs;
     public bool bShowScore;

     public UserOptions ()
     {
     }
}
