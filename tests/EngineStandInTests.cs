using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EngineStandInTests : EngineTest
{
    [Fact]
    public void WebImageLoaderCoroutineWaitsForTheFileAndHandsItToTheCallback()
    {
        string png = Path.Combine(Engine.PersistentDataPath, "event.png");
        Directory.CreateDirectory(Engine.PersistentDataPath);
        File.WriteAllBytes(png, new Texture2D(3, 2, TextureFormat.RGB24, false).EncodeToPNG());
        var loader = new GameObject("loader").AddComponent<WebImageLoader>();
        WWW got = null;
        bool missingCalled = false;
        loader.StartCoroutine(loader.LoadImage(png, w => got = w));
        loader.StartCoroutine(loader.LoadImage(png + ".missing", w => missingCalled = true));

        for (int i = 0; i < 100 && got == null; i++) { Run(0.1f); System.Threading.Thread.Sleep(5); }
        Run(0.1f);

        Assert.NotNull(got);
        var tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        got.LoadImageIntoTexture(tex);
        Assert.Equal((3, 2), (tex.width, tex.height));
        Assert.False(missingCalled);
    }

    [Fact]
    public void LoadingALevelDropsTheOldSceneButKeepsDontDestroyOnLoadObjects()
    {
        SceneManager.Register("Lobby", () => new GameObject("lobby"));
        SceneManager.Register("Battle", () => new GameObject("battlefield"));
        SceneManager.Register("Overlay", () => new GameObject("overlay"));
        var keeper = new GameObject("keeper");
        UnityEngine.Object.DontDestroyOnLoad(keeper);
        var loose = new GameObject("loose");

        ApplicationWrapper.LoadLevel("Lobby");
        Run(0.01f);
        Assert.Equal("Lobby", ApplicationWrapper.loadedLevelName);
        Assert.True(loose == null);
        GameObject lobby = GameObject.Find("lobby");

        AsyncOperation op = ApplicationWrapper.LoadLevelAsync("Battle");
        Assert.False(op.isDone);
        Run(0.01f);
        Assert.True(op.isDone);
        Assert.Equal("Battle", ApplicationWrapper.loadedLevelName);
        Assert.True(lobby == null);
        Assert.True(keeper != null);
        Assert.NotNull(GameObject.Find("battlefield"));

        ApplicationWrapper.LoadLevelAdditiveAsync("Overlay");
        Run(0.01f);
        Assert.NotNull(GameObject.Find("overlay"));
        ApplicationWrapper.UnloadLevel("Overlay");
        Assert.Null(GameObject.Find("overlay"));
        Assert.NotNull(GameObject.Find("battlefield"));
        Assert.Equal("Battle", ApplicationWrapper.loadedLevelName);

        Assert.Null(SceneManager.LoadSceneAsync("NotInBuild"));
    }

    [Fact]
    public void CameraHideObjectFadesTheWallBetweenCameraAndPlayerOnly()
    {
        var player = new GameObject("player") { tag = "Player" };
        var capsule = player.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        Renderer wall = Wall("wall", new Vector3(0, 2.5f, -5));
        Renderer aside = Wall("aside", new Vector3(12, 2.5f, -5));
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 6, -12);
        cam.transform.LookAt(player.transform);
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraHideObject>();

        Run(0.2f);

        Assert.Equal("Transparent/Diffuse", wall.materials[0].shader.name);
        Assert.Equal(0.2f, wall.materials[0].color.a, 3);
        Assert.Equal("Standard", aside.materials[0].shader.name);
        Assert.Equal(1f, aside.materials[0].color.a);
    }

    static Renderer Wall(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0, 20, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(4, 5, 0.5f);
        var r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("Standard")) { color = Color.white };
        return r;
    }

    [Fact]
    public void ProjectorClipperFitsItsClipPlanesAroundTheGroundBelow()
    {
        var ground = new GameObject("ground");
        ground.transform.position = new Vector3(0, -1, 0);
        ground.transform.localScale = new Vector3(10, 2, 10);
        ground.AddComponent<BoxCollider>();
        var go = new GameObject("decal");
        go.transform.position = new Vector3(1, 4, 1);
        go.transform.rotation = Quaternion.Euler(90, 0, 0);
        var projector = go.AddComponent<Projector>();
        go.AddComponent<ProjectorClipper>();

        Run(0.05f);

        // ground top at y = 0, 4 below: 4 + near 0.1, -/+ tolerance 0.5
        Assert.Equal(3.6f, projector.nearClipPlane, 3);
        Assert.Equal(4.6f, projector.farClipPlane, 3);
    }

    [Fact]
    public void ALoadedPrefabIsABlankPlaceholderOutsideTheSceneThatInstantiatesWithItsState()
    {
        var prefab = Resources.Load<LightSerializer>("Lights/Lamp");
        Assert.Same(prefab, Resources.Load<LightSerializer>("Lights/Lamp"));
        Assert.Null(GameObject.Find("Lamp"));
        prefab.GetComponent<Light>().intensity = 3f;
        prefab.Grab();

        LightSerializer lamp = UnityEngine.Object.Instantiate(prefab);
        Light light = lamp.GetComponent<Light>();
        light.intensity = 0.5f;
        lamp.Restore();

        Assert.NotNull(GameObject.Find("Lamp(Clone)"));
        Assert.Equal(3f, light.intensity);
        Assert.Equal("Icon", Resources.Load<Texture>("Art/Icon").name);
    }
}
