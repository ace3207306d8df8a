// The start: Unity would load the first scene and run its scripts. This program makes the first
// scene's objects (Preloader) and runs the engine stand-in's frame loop in real time, printing the
// log, until Application.Quit or the number of seconds given as the first argument. The game's hosts
// point at the stand-in server: the one at STANDIN_SERVER_URL if set, else one started in-process.
// "--server [port]" runs only the stand-in server.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    private const float FRAME = 1f / 30f;

    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "--server")
        {
            StandInServer server = new StandInServer(args.Length > 1 ? int.Parse(args[1]) : 8080);
            Console.WriteLine("Stand-in server at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
        UseServer(Environment.GetEnvironmentVariable("STANDIN_SERVER_URL") ?? new StandInServer().Url);
        double limit = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.MaxValue;
        StandIn.EchoLog = true;
        StandIn.Reset();
        Preloader.Build();

        Stopwatch clock = Stopwatch.StartNew();
        while (!StandIn.QuitRequested && clock.Elapsed.TotalSeconds < limit)
        {
            StandIn.Step(FRAME);
            Thread.Sleep(TimeSpan.FromSeconds(FRAME));
        }
        Console.WriteLine(StandIn.QuitRequested ? "Application quit." : "Stopped after " + args[0] + " s.");
        return 0;
    }

    /// <summary>
    /// Points every host the game names (game server, Graph, cross-promo feed) at the stand-in server at url.
    /// </summary>
    public static void UseServer(string url)
    {
        ServerConnector.ServerUrl = url;
        FacebookMobileAdapter.GraphUrl = url + "graph";
        CrossPromo.FeedUrl = url + "crosspromo/v1";
    }
}
