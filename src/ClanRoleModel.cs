/*
 * Holds one clan role's permissions as loaded from the clan role table and answers whether an
 * acting role may promote, demote or kick a target role. getRoleByID finds a role row by its
 * numeric RoleID. The three permission checks read the target's TID to choose which flag to read,
 * then return that flag from the acting role's row.
 */
using System;

/// <summary>
/// Configuration for clan roles
/// </summary>
[Serializable]
public class ClanRoleModel : BaseModel<ClanRoleModel>
{
    public string Name;
    public TID TID;
    public string ClanRoleName;
    public string IconSWF;

    /// <summary>
    /// Numeric key that getRoleByID compares against; TID, not RoleID, selects the flag in the
    /// permission checks.
    /// </summary>
    public int RoleID;
    public int MaxLimit;
    public bool CanModifySettings;

    public bool CanPromoteInitiate;
    public bool CanPromoteMember;
    public bool CanPromoteVetern;
    public bool CanPromoteOfficer;
    public bool CanPromoteLeader;

    public bool CanDemoteInitiate;
    public bool CanDemoteMember;
    public bool CanDemoteVetern;
    public bool CanDemoteOfficer;
    public bool CanDemoteLeader;

    public bool CanKickInitiate;
    public bool CanKickMember;
    public bool CanKickVetern;
    public bool CanKickOfficer;
    public bool CanKickLeader;

    /// <summary>
    /// Values run from Initiate = 0 up to Leader = 4, one apart; the permission checks below switch
    /// on TID and do not read this enum.
    /// </summary>
    public enum EClanRole
    {
        Initiate = 0,
        Member,
        Vetern,
        Officer,
        Leader
    }

    /// <summary>
    /// Scans the rows in table order and returns the first with a matching RoleID, so a duplicate
    /// RoleID resolves to the earlier row; returns null when no row matches, including on an empty
    /// table.
    /// </summary>
    public static ClanRoleModel getRoleByID(int role)
    {
        ClanRoleModel[] models = BaseModel<ClanRoleModel>.getAllExcelRows();
        for (int i = 0; i < models.Length; ++i)
        {
            if (models[i].RoleID == role)
            {
                return models[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Example: an officer row promoting a member returns the officer row's CanPromoteMember. A
    /// target TID outside the five role TIDs returns false, and a null argument throws
    /// NullReferenceException.
    /// </summary>
    public static bool canPromote(ClanRoleModel playerRole, ClanRoleModel userRole)
    {
        switch (userRole.TID)
        {
            case TID.TID_ROLE_LEADER: return playerRole.CanPromoteLeader;
            case TID.TID_ROLE_OFFICER: return playerRole.CanPromoteOfficer;
            case TID.TID_ROLE_VETERN: return playerRole.CanPromoteVetern;
            case TID.TID_ROLE_MEMBER: return playerRole.CanPromoteMember;
            case TID.TID_ROLE_INITIATE: return playerRole.CanPromoteInitiate;
            default: return false;
        }
    }

    /// <summary>
    /// Same lookup as canPromote with the CanDemote flags: the target's TID picks the flag and the
    /// acting role's row supplies its value.
    /// </summary>
    public static bool canDemote(ClanRoleModel playerRole, ClanRoleModel userRole)
    {
        switch (userRole.TID)
        {
            case TID.TID_ROLE_LEADER: return playerRole.CanDemoteLeader;
            case TID.TID_ROLE_OFFICER: return playerRole.CanDemoteOfficer;
            case TID.TID_ROLE_VETERN: return playerRole.CanDemoteVetern;
            case TID.TID_ROLE_MEMBER: return playerRole.CanDemoteMember;
            case TID.TID_ROLE_INITIATE: return playerRole.CanDemoteInitiate;
            default: return false;
        }
    }

    /// <summary>
    /// Same lookup again with the CanKick flags; an unmatched target TID yields false, so kicking
    /// is refused by default.
    /// </summary>
    public static bool canKickOut(ClanRoleModel playerRole, ClanRoleModel userRole)
    {
        switch (userRole.TID)
        {
            case TID.TID_ROLE_LEADER: return playerRole.CanKickLeader;
            case TID.TID_ROLE_OFFICER: return playerRole.CanKickOfficer;
            case TID.TID_ROLE_VETERN: return playerRole.CanKickVetern;
            case TID.TID_ROLE_MEMBER: return playerRole.CanKickMember;
            case TID.TID_ROLE_INITIATE: return playerRole.CanKickInitiate;
            default: return false;
        }
    }
}
