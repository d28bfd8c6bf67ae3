/*
 * Identifiers for the steps of startup and loading: scene loads and unloads, server and update
 * checks, sign-up and login, credential handling, state and asset downloads and loads, socket
 * setup, and debug aids.
 */
namespace Prot2D.Loading
{
    /// <summary>
    /// Members take consecutive values from zero in declaration order, so inserting one shifts the
    /// number of every member after it.
    /// </summary>
    public enum TaskID
    {
        CheckTutorial,
        SaveTutorialDebug,
        LoadComplete,
        NewGameUpdateAvaliableCheck,
        ServerStatusCheck,
        GetDomain,
        PlayLogoScene,
        LoadLoadScene,
        UnLoadLoadScene,
        LoadStartScene,
        LoadBattleMapScene,
        LoadBigMapScene,
        SignUp,
        StartingPVPLevelTask,
        Login,
        DownLoadMovesAndTurnMovesOnTask,
        UpdateNodeProps,
        DownloadPlayerGameState,
        DownloadSaveSys,
        DownloadBigMapTmpl,
        LoadPlayerGameState,
        LoadSaveSysState,
        LoadPreDebug,
        LoadAssets,
        LoadCSVAssets,
        LoadLanguageCSVAssets,
        LoadScenes,
        LoadPostDebug,
        SetupSocket,
        ReloadTask,
        LoadSpecialCredential,
        GoogleClientChoiceCredentials,
        SaveCretentialsToGoogleCloud,
        DecideToSignUpOrLoging,
        DebugConsole,
        UnderAttackTask,
        InitCostumerButton,
        LoadManagers,
        CardsAnalytics,
        Empty
    }
}
