using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a scene through a loading screen: the loading-screen scene first, then the asked scene in the background.
/// </summary>
public static class SceneLoaderLogic
{
    private const string LOADING_SCENE = "LoadingScreen";
    private const string PVP_LOADING_SCENE = "PvpLoadingScreen";

    public static void LoadScene(string sceneName)
    {
        LoadThrough(LOADING_SCENE, sceneName);
    }

    public static void LoadPvpScene(string sceneName)
    {
        LoadThrough(PVP_LOADING_SCENE, sceneName);
    }

    private static void LoadThrough(string loadingScene, string sceneName)
    {
        ApplicationWrapper.LoadLevel(loadingScene);
        GameObject loader = new GameObject("SceneLoader");
        Object.DontDestroyOnLoad(loader);
        loader.AddComponent<Loader>().StartCoroutine(LoadAfterLoadingScreen(loader, sceneName));
    }

    private static IEnumerator LoadAfterLoadingScreen(GameObject loader, string sceneName)
    {
        // one frame for the loading screen to show
        yield return null;
        yield return ApplicationWrapper.LoadLevelAsync(sceneName);
        Object.Destroy(loader);
    }

    private class Loader : MonoBehaviour
    {
    }
}
