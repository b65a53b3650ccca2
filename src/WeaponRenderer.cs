/*
 * Renders every visual variant of a set of weapon prefabs to PNG files with transparency. Start
 * maps each prefab to the ids of its visual data, and SetupNextWeapon spawns the first variant.
 * Update then alternates black and white background cameras frame by frame and starts Capture on
 * even frames. Capture grabs both backgrounds, rebuilds alpha from their difference, writes the
 * file and calls SetupNextWeapon, which walks groups, then weapons, then ids, and returns false
 * when none remain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SelroVan.GameData;

public class WeaponRenderer : MonoBehaviour
{
    /// <summary>
    /// Inclusive id bounds; a group with ranges renders only ids inside at least one.
    /// </summary>
    [Serializable]
    public class IdRange
    {
        public int startId;
        public int endId;
    }

    [Serializable]
    public class WeaponsForRender
    {
        public Transform position;
        public List<Weapon> weapons;
        [HideInInspector]
        public List<List<int>> weaponsDataId;
        public List<IdRange> ranges;
    }

    public Camera whiteCam;
    public Camera blackCam;
    public List<WeaponsForRender> weapons;
    public string folder = "ScreenshotFolder";

    private bool _done;
    private int _unityframe;
    private int _currentWeaponsForRenderIndex;
    private int _currentWeaponIndex;
    private int _currentWeaponDataIndex;
    private string _realFolder = string.Empty;

    #region Unity_methods
    void Awake()
    {
        // Каждый запуск пишет в новую папку
        _realFolder = folder;
        int suffix = 1;
        // Example: if ScreenshotFolder and ScreenshotFolder1 exist, output goes to
        // ScreenshotFolder2.
        while (Directory.Exists(_realFolder))
        {
            _realFolder = folder + suffix;
            suffix++;
        }

        Directory.CreateDirectory(_realFolder);
        _unityframe = 0;
    }

    void Start()
    {
        GameDataManager.CheckDataIsLoaded();

        foreach (var weaponsForRender in weapons)
        {
            weaponsForRender.weaponsDataId = new List<List<int>>();
            foreach (var weapon in weaponsForRender.weapons)
            {
                var dataIds = new List<int>();
                foreach (WeaponVisualData visualData in AbstractDB<WeaponsVisualDB, WeaponVisualData>.Iterator())
                {
                    if (weapon.id == visualData.dataId)
                    {
                        dataIds.Add(visualData.id);
                    }
                }

                weaponsForRender.weaponsDataId.Add(dataIds);
            }
        }

        SetupNextWeapon();
    }

    void Update()
    {
        if (_done)
        {
            enabled = false;
            Debug.Log("Render of weapons is finished!");
            return;
        }

        // Frames 0 and 1 are skipped; from frame 2, even frames show black with time stopped and
        // odd frames show white with time running.
        if (_unityframe > 1)
        {
            if (_unityframe % 2 == 0)
            {
                // Черный фон, останавливаем время и снимаем
                blackCam.enabled = true;
                whiteCam.enabled = false;
                Time.timeScale = 0;
                // Capture reads the black shot at the end of this frame, then yields a frame so
                // the next Update switches to white before the second read.
                StartCoroutine(Capture());
            }
            else
            {
                blackCam.enabled = false;
                whiteCam.enabled = true;
                Time.timeScale = 1;
            }
        }

        _unityframe++;
    }
    #endregion

    private IEnumerator Capture()
    {
        if (_done)
        {
            yield break;
        }

        // SetupNextWeapon already advanced the index past the spawned id, hence the minus one.
        int currentDataId = weapons[_currentWeaponsForRenderIndex].weaponsDataId[_currentWeaponIndex][_currentWeaponDataIndex - 1];
        // Ids are zero-padded to eight digits, so id 42 becomes 00000042.png.
        string outputName = string.Format("{0}/{1:D8}.png", _realFolder, currentDataId);

        // Снимок на черном фоне
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        var blackTex = new Texture2D(width, height, TextureFormat.RGB24, false);
        blackTex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        blackTex.Apply();

        yield return null;

        // Снимок на белом фоне
        yield return new WaitForEndOfFrame();
        var whiteTex = new Texture2D(width, height, TextureFormat.RGB24, false);
        whiteTex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        whiteTex.Apply();

        // Восстанавливаем прозрачность по разнице двух снимков
        var outputTex = new Texture2D(width, height, TextureFormat.ARGB32, false);
        for (int y = 0; y < outputTex.height; ++y)
        {
            for (int x = 0; x < outputTex.width; ++x)
            {
                // Alpha comes from the red channel alone. Example: white 0.75 and black 0.25
                // differ by 0.5, giving alpha 0.5 and colour 0.25 / 0.5 = 0.5; a pixel equal on
                // both backgrounds is opaque, one black on black and white on white is
                // transparent.
                float alpha = whiteTex.GetPixel(x, y).r - blackTex.GetPixel(x, y).r;
                alpha = 1.0f - alpha;

                Color color = Color.clear;
                // Zero alpha would divide by zero, so such pixels stay clear.
                if (Math.Abs(alpha) > float.Epsilon)
                {
                    color = blackTex.GetPixel(x, y) / alpha;
                }

                color.a = alpha;
                outputTex.SetPixel(x, y, color);
            }
        }

        byte[] pngShot = outputTex.EncodeToPNG();
        // Texture2D objects hold native memory until destroyed, so each is released once the PNG
        // is encoded.
        Destroy(blackTex);
        Destroy(whiteTex);
        Destroy(outputTex);

        File.WriteAllBytes(outputName, pngShot);

        // When no variant is left, the next Update logs completion and disables the component.
        _done = !SetupNextWeapon();
    }

    private bool SetupNextWeapon()
    {
        if (weapons == null ||
            weapons.Count == 0 ||
            _currentWeaponsForRenderIndex < 0 ||
            _currentWeaponIndex < 0 ||
            _currentWeaponDataIndex < 0)
        {
            return false;
        }

        if (_currentWeaponsForRenderIndex >= weapons.Count)
        {
            return false;
        }

        var current = weapons[_currentWeaponsForRenderIndex];

        // Убираем оружие, оставшееся с прошлого снимка
        foreach (var weaponsForRender in weapons)
        {
            if (weaponsForRender.position == null)
            {
                throw new Exception("Missing position point in " + weapons.IndexOf(weaponsForRender));
            }

            // Children are collected first and destroyed afterwards, so the transform being
            // enumerated is not changed mid-loop.
            var children = new List<GameObject>();
            foreach (Transform child in weaponsForRender.position.transform)
            {
                if (child.gameObject.GetComponent<Weapon>() != null)
                {
                    children.Add(child.gameObject);
                }
            }

            children.ForEach(child => DestroyImmediate(child));
            // Every group's point is hidden; only the current one is shown again below.
            weaponsForRender.position.gameObject.SetActive(false);
        }

        if (current.weapons == null || _currentWeaponIndex >= current.weapons.Count)
        {
            // Переходим к следующей группе
            _currentWeaponsForRenderIndex++;
            _currentWeaponIndex = 0;
            _currentWeaponDataIndex = 0;
            // Each recursive call advances an index, so it ends after the last group.
            return SetupNextWeapon();
        }

        var weaponPrefab = current.weapons[_currentWeaponIndex];
        var dataIds = current.weaponsDataId[_currentWeaponIndex];

        if (dataIds != null && _currentWeaponDataIndex < dataIds.Count)
        {
            // Пропускаем id, не попавшие ни в один диапазон
            bool inRange = current.ranges.Count == 0;
            while (!inRange && _currentWeaponDataIndex < dataIds.Count)
            {
                int dataId = dataIds[_currentWeaponDataIndex];
                foreach (var range in current.ranges)
                {
                    inRange = dataId >= range.startId && dataId <= range.endId;
                    if (inRange)
                    {
                        break;
                    }
                }

                if (!inRange)
                {
                    _currentWeaponDataIndex++;
                }
            }
        }

        if (dataIds == null || _currentWeaponDataIndex >= dataIds.Count)
        {
            // Переходим к следующему оружию
            _currentWeaponIndex++;
            _currentWeaponDataIndex = 0;
            return SetupNextWeapon();
        }

        if (current.position == null)
        {
            throw new Exception("Missing position point in " + _currentWeaponsForRenderIndex);
        }

        var weapon = Instantiate(weaponPrefab);
        weapon.Setup(dataIds[_currentWeaponDataIndex]);
        current.position.gameObject.SetActive(true);
        Utils.ParentTo(weapon.gameObject, current.position);
        weapon.transform.localScale = Vector3.one;

        _currentWeaponDataIndex++;
        return true;
    }
}
