/*
 * When HD assets are on, downloads one asset bundle per scene entry while a progress bar fills,
 * then loads LaunchGameScene. BuildSettings supplies the bundle version code, which is used both
 * to decide when to clear the cache and as the cache version of each download.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class BuildSettings : ScriptableObject {
    public int BundlesVersionCode;
	public string BuildType;
    public static BuildSettings _instance = null;
    public static BuildSettings Instance {
        get {
            if(_instance == null) {
                // Loaded lazily from a Resources asset named "BuildSettings"; if that asset is
                // absent the field stays null and each access tries again.
                _instance = Resources.Load<BuildSettings>("BuildSettings");
            }
            return _instance;
        }
    }
}

public class BundlesLoader : MonoBehaviour {
    public UIProgressBar progressBar;
    public UILabel progressLabel;
    void Start() {
        // -1 keeps the screen from dimming while bundles download.
        Screen.sleepTimeout = -1;
        StartCoroutine(loadBundles());
    }
    IEnumerator loadBundles() {
        if(ApplicationWrapper.HDAssets) {
			GameDataManager.CheckDataIsLoaded();

			(((Component)progressBar).transform.parent as Transform).gameObject.SetActive(true);

            int prevCachedVersion = PlayerPrefs.GetInt("last_cached_bundle_version", -1);
            // On the first run the default -1 differs from any other version code, so the cache is
            // cleared.
            if(prevCachedVersion != BuildSettings.Instance.BundlesVersionCode) {
                Caching.CleanCache();
            }
            PlayerPrefs.SetInt("last_cached_bundle_version", BuildSettings.Instance.BundlesVersionCode);
            for(int i = 0; i < ApplicationWrapper.Scenes.Length; i++) {
				string path = Path.Combine(Application.streamingAssetsPath, "level" + i + ".unity3d");
                WWW download = WWW.LoadFromCacheOrDownload(path, BuildSettings.Instance.BundlesVersionCode);
                yield return download;
                if(download.error != null) {
                    Debug.LogError(download.error);
                    // Any download error ends the coroutine here, so LaunchGameScene is not
                    // loaded.
                    yield break;
                }

                AssetBundle bundle = download.assetBundle;

                yield return new WaitForSeconds(0.1f);
                // Example: after the first of 31 entries the bar value is 1/31 ≈ 0.032 and the
                // label shows 3%.
                progressBar.value = ((float)i + 1f) / (float)ApplicationWrapper.Scenes.Length;
                progressLabel.text = LocalizationUtils.LocalizeText("StatusLoadingGame") + " " + ((int)(progressBar.value * 100)) + "%";
            }
        }
        ApplicationWrapper.LoadLevel("LaunchGameScene");
    }
}
