using SelroVan.GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The game's start in the host's scenes: logos, the early-access notice, then the scene ShowLogoLogic picks.</summary>
public class StartTests : EngineTest
{
    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void StartGoesThroughLogosAndNoticeToTheBuildsScene(bool offline, bool tutorialPassed)
    {
        Constants.IS_OFFLINE_BUILD = offline;
        if (tutorialPassed) PlayerPrefs.SetInt("Skulls_tutorial", 1);
        Scenes.Register(offline);
        SceneManager.LoadScene("LaunchGameScene");

        Run(6);
        UICamera.Click(GameObject.Find("SkipButton"));
        Run(1);

        string expected = !offline ? "ConnectionScene" : tutorialPassed ? "Lobby" : MissionsDB.Get(GameParameters.tutorialMissionId).sceneName;
        // the lobby then adds its own scene, Lobby_0, and makes it the active one
        Assert.True(SceneManager.GetSceneByName(expected).isLoaded, SceneManager.GetActiveScene().name);
        Assert.False(SceneManager.GetSceneByName("LaunchGameScene").isLoaded);
    }

    public override void Dispose()
    {
        Constants.IS_OFFLINE_BUILD = false;
        base.Dispose();
    }
}
