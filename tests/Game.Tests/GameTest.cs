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
        // What the game keeps in statics for the rest of a process: the season last played and
        // the season last viewed on the map.
        UserDataHolder.LastPlayedSeason = -1;
        UserDataHolder.PreviousSeason = -1;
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
