/*
 * Row model with one integer column per defending unit kind, keyed by Name, which getMaxUnits does
 * not consult.
 */
using System;

[Serializable]
public class DefenseArmyLevelModel : BaseModel<DefenseArmyLevelModel>
{
    public string Name;
    public int Guardian;
    public int Bomber;
    public int DarkPriest;
    public int IceMage;
    public int Assasin;
    public int BanditGuardian;
    public int BanditBomber;
    public int BanditBoss;
    public int BanditGuardianTut;
    public int MindControler;
    public int BanditMindControler;
    public int BanditHeartSeeker;
    public int HeartSeeker;

    /// <summary>
    /// Returns 1 for any name, including null or empty, and reads none of the columns.
    /// </summary>
    public int getMaxUnits(string name)
    {
        return 1;
    }
}
