using System.Collections.Generic;
using Xunit;

// The start flow against the game server stand-in: the first start signs up (logging no exception), the next (a reload)
// logs in with the kept credentials, and both build the player's village from its game state (a player past the tutorial:
// main_player.json); a start in a maintenance break stops at its dialog.
public class BootTests
{
    [Fact]
    public void firstStartSignsUpTheNextLogsInAndBothBuildTheVillage()
    {
        using (TestGame game = new TestGame())
        {
            Assert.False(Prot2D.Game.Client.hasCredentials());
            Assert.Empty(TestGame.logsDuring(() => Assert.True(game.bootPastTheTutorial()), UnityEngine.LogType.Exception));
            Assert.True(Prot2D.Game.Client.hasCredentials());
            checkVillage();

            string uid = Prot2D.Game.Client.GameClient.getID();
            SingletonMono<GameApplication>.Instance.doReload();
            Assert.True(TestGame.runStartFlow());
            Assert.Equal(uid, Prot2D.Game.Client.GameClient.getID());
            checkVillage();
        }
    }

    // In a maintenance break the start stops at the break's dialog, and waiting on it (past the touch controller's half-second
    // check of open pop-ups) logs no exception.
    [Fact]
    public void aStartInAMaintenanceBreakWaitsOnItsDialogWithoutAnException()
    {
        using (TestGame game = new TestGame())
        {
            game.server.MaintenanceEndSec = (long)game.server.Clock() + 3600;
            try
            {
                Assert.Empty(TestGame.logsDuring(() =>
                {
                    Program.start();
                    Assert.True(TestGame.runUntil(() => SingletonMono<ModalPanel>.InstanceNoNCreating != null && SingletonMono<ModalPanel>.InstanceNoNCreating.isOpen()));
                    TestGame.frames(60);
                }, UnityEngine.LogType.Exception));
                Assert.Equal("Maintenance", SingletonMono<ModalPanel>.Instance._title.text);
            }
            finally
            {
                game.server.MaintenanceEndSec = 0;
            }
        }
    }

    // The village of main_player.json: its buildings with their levels, its resources in the storages.
    static void checkVillage()
    {
        Player player = DataPersistent.Instance.getMainPlayer();
        List<Building> buildings = player.getEntitties().getBuildings();
        Assert.Equal(18, buildings.Count);
        Assert.Equal(2, buildings.Find(b => b.buildingModel.TID == TID.TID_BUILDING_TOWN_HALL).buildingModel.Level);
        Assert.Equal(5, buildings.FindAll(b => b.buildingModel.TID == TID.TID_BUILDING_WALL).Count);
        Assert.Equal(500, player.getResourceManager().getCurrentValue(EResource.GEMS));
        Assert.Equal(2000, player.getResourceManager().getCurrentValue(EResource.GOLD));
        Assert.True(SingletonMono<SceneManager>.Instance.getCurScene().isVillage());
    }
}
