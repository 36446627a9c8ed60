/*
 * Loads each scene in turn inside one TestGame, waiting 10 seconds after each, and requires every
 * scene to become active without any fault being logged.
 */
using Xunit;

public class SceneTests
{
    [Fact]
    public void EverySceneBuildsAndRunsWithoutAFault()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            foreach (string scene in new[] { "shipInteriorView", "universeView", "squareTileShipInterior", "firstPersonShooter", "mainMenu" })
            {
                game.Run("scene " + scene, "wait 10");
                Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
            Assert.Empty(game.Faults);
        }
    }
}
