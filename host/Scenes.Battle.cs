using System.Collections.Generic;
using System.Linq;
using SelroVan.GameData;
using UnityEngine;

/// <summary>The missions' battle scenes, built from their level files.</summary>
public static partial class Scenes
{
    /// <summary>A level scene: its grid (a cell per cell of the level file), sound, input, a camera above it and GameLogic.</summary>
    static void Level(string scene)
    {
        var level = new LevelData();
        using (var stream = Utils.LoadBinary("/Export/" + scene))
        {
            var reader = new System.IO.BinaryReader(stream);
            level.Load(reader, reader.ReadByte());
        }
        var materials = New("materials", null).AddComponent<MaterialManager>();
        materials.highlightAlly = new Material((Shader)null) { name = "highlight ally" };
        materials.highlightEnemy = new Material((Shader)null) { name = "highlight enemy" };
        var sound = New("sound", null).AddComponent<SoundManager>();
        sound.ambientMusic = new[] { new SoundManager.AmbientMusic { type = sound.locationType, sound = AudioClip.Create("ambient", 100, 1, 100, false) } };
        var map = New("grid", null).AddComponent<CellMap>();
        foreach (CellData data in level.map.cells)
        {
            var cell = new GameObject("cell " + data.i + "," + data.j, typeof(MeshRenderer)).AddComponent<Cell>();
            cell.transform.parent = map.transform;
            cell.transform.position = cell.position = new Vector3(data.i, 0, data.j);
            cell.i = data.i; cell.j = data.j; cell.size = 1; cell.neighbours = new List<Cell>();
        }
        Cell[] cells = map.GetComponentsInChildren<Cell>();
        foreach (Cell a in cells) foreach (Cell b in cells) if (a.CanBeNeighbour(b)) a.AddNeighbour(b);
        // the camera rig: its pivot on the ground, the camera 20 above looking down (north up), following the current unit
        var rig = New("camera", null);
        rig.SetActive(false);
        rig.transform.position = new Vector3(3, 0, 3);
        var camera = New("main camera", rig.transform).AddComponent<Camera>();
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 20, -0.01f);
        var cameraMovement = rig.AddComponent<CameraMovement>();
        cameraMovement.rootTransform = rig.transform;
        cameraMovement.mainCamera = camera;
        rig.SetActive(true);
        var input = New("input", null);
        input.AddComponent<InputManager>();
        input.AddComponent<KeyboardManager>();
        New("units textures", null).AddComponent<UnitsTexturesManager>();
        New("spawned objects", null).AddComponent<SpawnObjectManager>();
        GameObject prefabs = New("Prefabs", null);
        prefabs.SetActive(false);
        GameUI ui = BattleGui(prefabs.transform);
        var game = New("GameLogic", null);
        game.AddComponent<MissionParams>().sceneIdReadOnly = MissionsDB.Iterator().First(m => m.sceneName == scene).id;
        var logic = game.AddComponent<GameLogic>();
        logic.cellMap = map;
        // a prefab for each unit of the level and its spawners, and of the units table (the armour and mates of the player's squad)
        logic.unitPrefabs = level.units.Select(u => u.dataId).Concat(level.spawners.SelectMany(s => s.units.Select(u => u[0])))
            .Concat(UnitsDB.Iterator().Select(u => u.id)).Distinct().Select(id =>
        {
            var unit = new GameObject("unit " + id, typeof(Health)).AddComponent<Unit>();
            unit.transform.SetParent(prefabs.transform, false);
            unit.dataId = id;
            var hud = unit.gameObject.AddComponent<UnitHUD>();
            hud.statsUiPrefab = UnitStats("UnitStats", prefabs.transform);
            hud.highlight = new GameObject("highlight", typeof(MeshRenderer));
            hud.highlight.GetComponent<Renderer>().sharedMaterial = new Material((Shader)null);
            hud.highlight.transform.SetParent(unit.transform, false);
            return unit;
        }).ToArray();
        // the level's spawners: the units they bring and their cells, in the level's order
        foreach (SpawnerData data in level.spawners)
        {
            var spawner = New("spawner " + data.questObjectId, null).AddComponent<Spawner>();
            spawner.questObjectId = data.questObjectId;
            spawner.spawnUnits = data.units.Select(u => new Spawner.SpawnUnit { unit = logic.unitPrefabs.First(p => p.dataId == u[0]) }).ToArray();
            spawner.spawnCells = data.cells.Select(c => new Spawner.SpawnCell { cell = cells.First(cell => cell.i == c[0] && cell.j == c[1]) }).ToArray();
        }
        // the tutorial mission leads the hero a cell up (as far as any card moves), facing the cultist
        if (scene == "Tutorial")
            TutorialSetup.ForTutorialMission(game.transform, ui.transform, ui, cells.First(c => c.i == 0 && c.j == 1), cells.First(c => c.i == 0 && c.j == 2));
    }
}
