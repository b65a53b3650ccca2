using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Every test runs on a fresh engine stand-in with its own data folder; tests touching the engine's
/// static state are in one collection so that they run one after another.</summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

[Collection("engine")]
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Engine.PlayerPrefsPath = Engine.PersistentDataPath + ".playerprefs.json";
        Engine.ThrowExceptions = true;
        Engine.Reset();
        // the game's static state as a fresh start has it, whatever an earlier test left
        foreach (var (field, value) in s_GameStatics) field.SetValue(null, value);
        ((System.Collections.IList)typeof(ServerRequest).GetField("_delayedRequests", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }

    static readonly (FieldInfo, object)[] s_GameStatics = new[] { typeof(ServerRequest), typeof(Constants), typeof(GameDataManager) }
        .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        // the game's Photon updater thread lives as long as the process: a test forgetting it starts one more
        .Where(f => f.Name != "_updaterThread")
        .Select(f => (f, f.GetValue(null))).ToArray();

    /// <summary>Runs frames of 1/30 s for the given game time.</summary>
    protected static void Run(float seconds) { Engine.Run(seconds); }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(Engine.PersistentDataPath, true); } catch (IOException) { }
        try { File.Delete(Engine.PlayerPrefsPath); } catch (IOException) { }   // no folder when nothing was written
    }
}
