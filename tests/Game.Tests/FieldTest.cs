using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the board tests: a level written as rows of letters (extra letters map to cells the
/// test gives), played from the menu, and taps on its pieces.
/// </summary>
public abstract class FieldTest : GameTest
{
    protected const string GreenPurple = "{\"green\":1,\"purple\":1}";
    protected const string GreenPurpleRed = "{\"green\":1,\"purple\":1,\"red\":1}";

    protected AppController app;
    protected FieldController field;

    protected static string Level(string[] rows, int moves, string targets, string refill, string more = "", Dictionary<char, string> cells = null)
    {
        Dictionary<char, string> tiles = new Dictionary<char, string>
        {
            { 'R', "{\"tile\":\"red\"}" }, { 'B', "{\"tile\":\"blue\"}" }, { 'Y', "{\"tile\":\"yellow\"}" },
            { 'O', "{\"tile\":\"orange\"}" }, { 'G', "{\"tile\":\"green\"}" }, { 'P', "{\"tile\":\"purple\"}" },
            { '.', "null" }, { '?', "{}" },
        };
        foreach (KeyValuePair<char, string> cell in cells ?? new Dictionary<char, string>())
        {
            tiles[cell.Key] = cell.Value;
        }
        string items = string.Join(",", rows.Select(row => "[" + string.Join(",", row.Select(c => tiles[c])) + "]"));
        return "{\"cols\":" + rows[0].Length + ",\"rows\":" + rows.Length + ",\"moves\":" + moves
            + ",\"bronze\":500,\"silver\":1000,\"gold\":100000,\"factor\":" + refill + ",\"items\":["
            + items + "],\"targets\":" + targets + more + "}";
    }

    /// <summary>
    /// Stores the bundled set with the given level in the first season, as its level of that index
    /// (the fourth by default: no tutorial there), starts the program, and plays that level from
    /// the menu.
    /// </summary>
    protected void Play(string level, int index = 3)
    {
        JsonNode set = JsonNode.Parse(File.ReadAllText(Path.Combine(StandIn.ResourcesPath, "levels.json")));
        set["data"]["seasons"][0]["levels"][index] = JsonNode.Parse(level);
        PlayerPrefs.SetString(RemoteLevelLoader.LOCAL_LEVELS_KEY, set.ToJsonString());
        PlayerPrefs.SetString("CheckTime", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

        Preloader.Build();
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == AppController.MENU_SCENE_NAME, 10f));
        app = AppController.GetInstance();
        app.currentSeason = 0;
        app.currentLevel = index;
        app.currentLevelVersion = LevelType.Normal;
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

    protected static char Letter(Fish fish)
    {
        return "RGBYPO"[fish.Type - ItemType.RedTile];
    }

    protected static void NoExceptions()
    {
        Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions));
    }
}
