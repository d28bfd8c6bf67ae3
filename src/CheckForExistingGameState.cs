/*
 * Works out from the social sign-in and the cloud user profile whether a cloud game state exists.
 * It then asks the player, through a two-button modal, whether to switch to it. Both checks return
 * false when sign-in has not succeeded, so an unauthenticated player neither has a cloud state nor
 * may overwrite one. Accepting copies the profile's player ID and token into the game client
 * before true is passed to the caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class CheckForExistingGameState
{
    private SocialPlatform social;
    private UserProfileSocial userProfile;

    public CheckForExistingGameState(SocialPlatform social, UserProfileSocial userProfile)
    {
        this.userProfile = userProfile;
        this.social = social;
    }

    public bool userHasExistingGameState()
    {
        // The profile is consulted only after authentication succeeds.
        if (social.IsAuthenticatedSuccess())
        {
            return userProfile.UserExist();
        }
        else
        {
            return false;
        }
    }

    public bool canOverrideCloudData()
    {
        if (social.IsAuthenticatedSuccess())
        {
            // Overwriting is allowed only when no cloud user exists yet.
            return userProfile.UserExist() == false;
        }
        else
        {
            return false;
        }
    }

    public void overrideCloudData()
    {
        // No sign-in or existence check happens here; that gating lives in canOverrideCloudData.
        userProfile.putUser();
    }

    public void showGameStateChoice(Action<bool> onChoiseSelected)
    {
        string title = TextModel.findByNameAndReplaceLbs(TID.TID_GOOGLE_DATA_HEAD);
        // The placeholders <current> and <level> in the body text are filled from the profile's
        // name and TownHallLevel.
        var current = new KeyValuePair<string, string>("<current>", userProfile.GetUserProfile.name);
        var lvl = new KeyValuePair<string, string>("<level>", userProfile.GetUserProfile.TownHallLevel);
        string choice = TextModel.findByNameAndReplaceLbs(TID.TID_GOOGLE_DATA_BODY, current, lvl);
        string accAccount = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_OK);
        string accNOAccount = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_CANCEL);
        SingletonMono<ModalPanel>.Instance.ChoiceTwoButton(true, title, choice, accAccount, accNOAccount, new UnityAction(() =>
        {
            string playerId = userProfile.GetUserProfile.playerId;
            string fbToken = userProfile.GetUserProfile.FbToken;

            // Credentials are set before the callback runs, so the callback already sees the cloud
            // identity.
            Prot2D.Game.Client.GameClient.setCredentials(fbToken, playerId);
            onChoiseSelected.Invoke(true);
        }), new UnityAction(() =>
        {
            onChoiseSelected.Invoke(false);
        }));
    }

    public bool cloudIdEqualsPlayerId()
    {
        // A mismatch between the cloud profile ID and the client's current ID is what makes the
        // choice worth showing.
        return userProfile.GetUserProfile.playerId == Prot2D.Game.Client.GameClient.getID();
    }

    public void closePopUp()
    {
        SingletonMono<ModalPanel>.Instance.ClosePanel();
    }
}
