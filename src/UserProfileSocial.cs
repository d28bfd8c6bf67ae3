/*
 * The game account kept for the signed-in platform user (name, town hall level, player id and token),
 * so that signing in on another install can offer to continue that account. It is kept in
 * PlayerPrefs under the platform and the user's id; nothing is kept while nobody is signed in.
 */
using Prot2D.Game;
using SimpleJSON;
using UnityEngine;

public class UserProfileSocial
{
    public class UserProfile
    {
        public string name = string.Empty;
        public string TownHallLevel = "0";
        public string playerId = string.Empty;
        public string FbToken = string.Empty;
    }

    private const string PROFILE_KEY_PREFIX = "SOCIAL_PROFILE_";

    private SocialPlatform social;

    public UserProfileSocial(SocialPlatform social)
    {
        this.social = social;
    }

    // The profile kept for the signed-in user (an empty one when there is none)
    public UserProfile GetUserProfile
    {
        get
        {
            UserProfile profile = new UserProfile();
            if (!UserExist())
            {
                return profile;
            }

            JSONNode node = JSONNode.Parse(PlayerPrefs.GetString(getKey(), "{}"));
            profile.name = node["n"].Value;
            profile.TownHallLevel = node["thl"].Value;
            profile.playerId = node["pid"].Value;
            profile.FbToken = node["tk"].Value;
            return profile;
        }
    }

    public bool UserExist()
    {
        return social.IsAuthenticatedSuccess() && PlayerPrefs.HasKey(getKey());
    }

    // Keeps the current account (the main player and the credentials) for the signed-in user
    public void putUser()
    {
        if (!social.IsAuthenticatedSuccess())
        {
            return;
        }

        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        JSONNode node = new JSONClass();
        node["n"] = player != null ? player.getPlayerInfo().getPlayerName() : string.Empty;
        node["thl"] = Singleton<BuildingManager>.Instance.getMainBaseLevel().ToString();
        node["pid"] = Client.GameClient.getID();
        node["tk"] = Client.GameClient.getToken();

        PlayerPrefs.SetString(getKey(), node.ToString());
        PlayerPrefs.Save();
    }

    private string getKey()
    {
        return PROFILE_KEY_PREFIX + social.PlatformName() + "_" + social.SocialId;
    }
}
