/*
 * Wraps scene loading and screen queries, switching between plain scene names and their "_hd"
 * variants. Every load or unload call passes its name through _getLevelName, which appends "_hd"
 * whenever HDAssets is true, and loadedLevelName strips that suffix again so callers compare plain
 * names. HDAssets caches a PlayerPrefs flag whose default depends on IsSmallScreen and also
 * requires IsDeviceHDCompatible. ApplyGraphicsSettings clears that cache, so the next read picks
 * up a changed preference.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public static class ApplicationWrapper
{
    /// <summary>
    /// Asset paths of the scenes. The bundle loader fetches one file per entry, named by index
    /// (level0.unity3d, level1.unity3d, ...), so the entry count sets how many files it requests.
    /// </summary>
    public static string[] Scenes = new string[] {
		"Assets/Scenes/LaunchGameScene.unity",

		"Assets/Scenes/ConnectionScene.unity",
		"Assets/Scenes/DailyRewardScene.unity",
		"Assets/Scenes/Lobby.unity",
		"Assets/Scenes/Lobby_0.unity",
		"Assets/Scenes/LoadingScreen.unity",
		"Assets/Scenes/PvpLoadingScreen.unity",

		"Assets/Scenes/Levels/0_01_jungle.unity",
		"Assets/Scenes/Levels/1_01_jungle.unity",
		"Assets/Scenes/Levels/1_02_jungle.unity",
		"Assets/Scenes/Levels/1_03_jungle.unity",
		"Assets/Scenes/Levels/1_04_jungle.unity",
		"Assets/Scenes/Levels/1_05_temple.unity",
		"Assets/Scenes/Levels/1_06_temple.unity",
		"Assets/Scenes/Levels/2_01_wasteland.unity",
		"Assets/Scenes/Levels/2_02_wasteland.unity",
		"Assets/Scenes/Levels/2_03_temple.unity",
		"Assets/Scenes/Levels/2_04_wasteland.unity",
		"Assets/Scenes/Levels/2_05_wasteland.unity",
		"Assets/Scenes/Levels/2_06_wasteland.unity",
		"Assets/Scenes/Levels/3_01_volcano.unity",
		"Assets/Scenes/Levels/3_02_volcano.unity",
		"Assets/Scenes/Levels/3_03_volcano.unity",
		"Assets/Scenes/Levels/3_04_volcano.unity",
		"Assets/Scenes/Levels/3_05_volcano.unity",
		"Assets/Scenes/Levels/3_06_temple.unity",
		"Assets/Scenes/Levels/3_07_temple.unity",

		"Assets/Scenes/Levels_PvP/Level_pvp_02.unity",
		"Assets/Scenes/Levels_PvP/level_pvp_03_Imperium_Outpost.unity",
		"Assets/Scenes/Levels_PvP/level_pvp_04_chaos_waterfall.unity",

		"Assets/Scenes/Levels_Puzzle/p_arena_5.unity"
	};

	private static bool _useHDAssets = false;
	private static bool _useHDAssetsLoaded = false;
	private static Vector3 _smallScreenScale = new Vector3(1.2f, 1.2f, 1.2f);

    public static void ApplyGraphicsSettings()
    {
        _useHDAssetsLoaded = false;
    }

	public static bool HDAssets
	{
		get
		{
			if (!_useHDAssetsLoaded) 
			{
				// Without a saved "is_hd" value, small screens default to 0 and larger ones to 1.
				_useHDAssets = PlayerPrefs.GetInt("is_hd", IsSmallScreen ? 0 : 1) == 1;
				_useHDAssetsLoaded = true;
			}

			return _useHDAssets && IsDeviceHDCompatible;
		}
	}

    public static bool IsDeviceHDCompatible
    {
        get
        {
            return false;
        }
    }

	public static bool IsSmallScreen
	{
		get
		{
			// Example: 1920x1080 at 440 dpi gives a diagonal of about 2203 pixels, or 5.0 inches,
			// so the screen counts as small.
			float diagonal = (float) Math.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
			float sizeInInches = diagonal / Screen.dpi;
			return sizeInInches <= 6f;
		}
	}

	public static bool IsNarrowScreen
	{
		get
		{
			// A 1024x768 screen (ratio 1.33) is narrow; 1920x1080 (ratio 1.78) is not.
			return ((float) Screen.width) / ((float) Screen.height) < 1.6f;
		}
	}
	
	public static Vector3 SmallScreenScale
	{
		get
		{
			return _smallScreenScale;
		}
	}

	public static void LoadLevel(string name)
	{
		SceneManager.LoadScene(_getLevelName(name));
	}

	public static AsyncOperation LoadLevelAsync(string name)
	{
		return SceneManager.LoadSceneAsync(_getLevelName(name));
	}

	public static AsyncOperation LoadLevelAdditiveAsync(string name)
	{
		return SceneManager.LoadSceneAsync(_getLevelName(name), LoadSceneMode.Additive);
	}

	public static void UnloadLevel(string name)
	{
		SceneManager.UnloadScene(_getLevelName(name));
	}

	public static string loadedLevelName
	{
		get
		{
			string levelName = SceneManager.GetActiveScene().name;
			// Removes the three-character "_hd" suffix, so "Lobby_hd" reads as "Lobby"; names
			// without the suffix pass unchanged.
			if (HDAssets && levelName.EndsWith("_hd"))
				levelName = levelName.Substring(0, levelName.Length - 3);
			return levelName;
		}
	}

	private static string _getLevelName(string name)
	{
		// Example: "Lobby" becomes "Lobby_hd" when HDAssets is true, while "BundlesLoadingScene"
		// never gets the suffix.
		return name + ((HDAssets && name != "BundlesLoadingScene") ? "_hd" : string.Empty);
	}

}
