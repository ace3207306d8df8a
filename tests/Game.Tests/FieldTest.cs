using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the tests on a played level: the game is given its own levels the way it loads a stored
/// remote set, starts as the program does, and reaches the game scene through StartBattle; taps go
/// to the pieces as a touch would. Rows are written top to bottom, one letter a tile (Red, Blue,
/// Yellow, Orange, Green, Purple), '.' a hole, '?' a random tile; new tiles come in green and
/// purple (and red where no red is counted), so they never count for a goal a test checks.
/// </summary>
public abstract class FieldTest : GameTest
{
    protected const string GreenPurple = "{\"green\":1,\"purple\":1}";

    // No line; swapping (2,0) with (3,0) makes a red line at the top, (4,4) with (5,4) no line.
    protected static readonly string[] Plain =
    {
        "RRYROYBYB", "YBBOYYBBY", "YOOYOOYBY", "BBYOOBBOO", "OYBOBYYOB",
        "YYOYOOBYY", "OBYYOOYOY", "BYOOBYOOB", "BOOYYOOYO",
    };

    protected AppController app;
    protected FieldController field;

    protected static string Level(string[] rows, int moves, string targets, string refill, string more = "")
    {
        Dictionary<char, string> tiles = new Dictionary<char, string>
        {
            { 'R', "{\"tile\":\"red\"}" }, { 'B', "{\"tile\":\"blue\"}" }, { 'Y', "{\"tile\":\"yellow\"}" },
            { 'O', "{\"tile\":\"orange\"}" }, { 'G', "{\"tile\":\"green\"}" }, { 'P', "{\"tile\":\"purple\"}" },
            { '.', "null" }, { '?', "{}" },
        };
        string items = string.Join(",", rows.Select(row => "[" + string.Join(",", row.Select(c => tiles[c])) + "]"));
        return "{\"cols\":" + rows[0].Length + ",\"rows\":" + rows.Length + ",\"moves\":" + moves
            + ",\"bronze\":500,\"silver\":1000,\"gold\":100000,\"factor\":" + refill + ",\"items\":["
            + items + "],\"targets\":" + targets + more + "}";
    }

    /// <summary>
    /// Stores the bundled set with the given level in the first season, as its level of that index
    /// (the fourth by default: no tutorial there) or as its paywall level, starts the program with
    /// the saved progress if any, and plays that level from the menu.
    /// </summary>
    protected void Play(string level, int index = 3, LevelType type = LevelType.Normal, UserData saved = null)
    {
        JsonNode set = JsonNode.Parse(File.ReadAllText(Path.Combine(StandIn.ResourcesPath, "levels.json")));
        if (type == LevelType.PayWall)
        {
            set["data"]["seasons"][0]["paywall"] = JsonNode.Parse(level);
        }
        else
        {
            set["data"]["seasons"][0]["levels"][index] = JsonNode.Parse(level);
        }
        PlayerPrefs.SetString(RemoteLevelLoader.LOCAL_LEVELS_KEY, set.ToJsonString());
        PlayerPrefs.SetString("CheckTime", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
        if (saved != null)
        {
            PlayerPrefsSaver.WriteUserData(saved);
        }

        Preloader.Build();
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == AppController.MENU_SCENE_NAME, 10f));
        app = AppController.GetInstance();
        app.currentSeason = 0;
        app.currentLevel = index;
        app.currentLevelVersion = type;
        app.StartBattle();
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == AppController.GAME_SCENE_NAME, 10f));
        StandIn.Step();
        field = UnityEngine.Object.FindObjectOfType<FieldController>();
        Assert.True(app.WindowsController.HasActiveWindow(WindowType.LevelTasks));
    }

    protected void WaitForInput()
    {
        Assert.True(StandIn.RunUntil(() => !field.GetInputLockedState(), 20f), "the board comes to rest");
    }

    protected Fish At(int i, int j)
    {
        return field.FieldGenerator.FieldParent.GetComponentsInChildren<Fish>()
            .Single(fish => fish.Coords.I == i && fish.Coords.J == j);
    }

    protected static void Tap(SelectableItem item)
    {
        item.gameObject.SendMessage("OnMouseDown");
    }

    /// <summary>
    /// Taps the first piece, then the second, and waits for the board to come to rest.
    /// </summary>
    protected void Swap(int i1, int j1, int i2, int j2)
    {
        WaitForInput();
        Tap(At(i1, j1));
        Tap(At(i2, j2));
        Assert.True(field.GetInputLockedState());
        WaitForInput();
    }

    protected int Target(TaskColor color)
    {
        return field.TaskController.GetTaskValues().Single(target => target.Color == color).Quantity;
    }

    protected static void NoExceptions()
    {
        Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions));
    }
}
