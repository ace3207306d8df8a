// The start: Unity would load the first scene and run its scripts. This program makes the first
// scene's objects (Preloader) and runs the engine stand-in's frame loop in real time, printing the
// log, until Application.Quit or the number of seconds given as the first argument.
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
}
