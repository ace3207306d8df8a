using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine stand-in with its own PlayerPrefs folder, and a fresh stand-in
/// server that the game's hosts point at; the store is left unpaid.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StandInServer Server = new StandInServer();
    /// <summary>The test's data folder; a test may put other devices' folders under it.</summary>
    protected readonly string DataRoot = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Program.UseServer(Server.Url);
        StandIn.DataPath = DataRoot;
        StandIn.Reset();
        // What the game keeps in statics for the rest of a process: the season last played and
        // the season last viewed on the map.
        UserDataHolder.LastPlayedSeason = -1;
        UserDataHolder.PreviousSeason = -1;
        FB.StandInUserId = StandInServer.Users[0][0];
    }

    public void Dispose()
    {
        Server.Dispose();
        StandIn.Reset();
        if (Directory.Exists(DataRoot))
        {
            Directory.Delete(DataRoot, true);
        }
    }
}
