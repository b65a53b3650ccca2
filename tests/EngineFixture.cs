using System;
using System.IO;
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
        Engine.ThrowExceptions = true;
        Engine.Reset();
        // the offline server's requests and battle left by an earlier test
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
        ((System.Collections.IList)typeof(ServerRequest).GetField("_delayedRequests", flags).GetValue(null)).Clear();
        typeof(ServerRequest).GetField("_serverGameLogic", flags).SetValue(null, null);
    }

    /// <summary>Runs frames of 1/30 s for the given game time.</summary>
    protected static void Run(float seconds) { Engine.Run(seconds); }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(Engine.PersistentDataPath, true); } catch (IOException) { }
    }
}
