using System;
using UnityEngine;
using Xunit;
public class TmpProbeWindowsTests : WindowsTests.WindowsTest
{
    [Fact]
    public void Probe()
    {
        StandIn.Log.Clear();
        foreach (WindowType t in Enum.GetValues(typeof(WindowType)))
        {
            BaseWindow w = Windows.ShowWindow(t);
            StandIn.Run(0.2f);
        }
        StandIn.Run(4f);
        Console.WriteLine("PROBE-LOG:\n" + string.Join("\n", StandIn.Log));
    }
}
