using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The engine's state is static: each test resets it and has its own PlayerPrefs file.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    /// <summary>Starts the level as the program does and runs its first frame.</summary>
    protected void Start(string level)
    {
        Levels.Start(level, prefs);
        Host.Frame();
    }

    protected static T Get<T>(string name) { return Host.Find(name).GetComponent<T>(); }

    protected static bool Active(string name) { return Host.Find(name).activeSelf; }

    public void Dispose()
    {
        File.Delete(prefs);
    }
}
