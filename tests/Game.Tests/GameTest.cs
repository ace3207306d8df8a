using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine stand-in with its own PlayerPrefs folder; the store is left unpaid.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        StandIn.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        StandIn.Reset();
    }

    public void Dispose()
    {
        StandIn.Reset();
        OnePF.OpenIAB.StandInPays = false;
        if (Directory.Exists(StandIn.DataPath))
        {
            Directory.Delete(StandIn.DataPath, true);
        }
    }
}
