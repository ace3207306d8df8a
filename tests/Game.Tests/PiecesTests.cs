/*
 * Plays special pieces on small generated levels and checks the board, goals, score and windows
 * after each move. Board and Cells build a level's rows and the JSON of its extra letters, which
 * go to Level and Play. FirstMove and TapSecondMove then make the two moves Rows is built for, and
 * the helpers read the result. Goal reads a task's remaining count, Pieces finds components under
 * the field, and IsAt checks both a piece's cell and its drawn position. Place puts generated
 * pieces straight into the field's private board, and Place, TapSecondMove and several tests wait
 * for input first so the board has settled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The special pieces, each on a small level of its own played as the board tests play theirs.
/// Most levels are one board (see Rows): swapping (2,1) with (2,2) makes a red line in row 1 and
/// then (1,2) with (1,3) a yellow line in row 3; a test swaps letters of it for its pieces. The
/// pieces no level data can hold are put on the board from the scene's own prefabs and setters.
/// </summary>
public class PiecesTests : FieldTest
{
    /// <summary>
    /// Each entry is a row, top row first, and each character a column. So (2,1) is the 'Y' of
    /// "ORYRO", and swapping it with the 'R' below gives "ORRRO", red in columns 1 to 3.
    /// </summary>
    private const string Rows = "BYOBY,ORYRO,BYROB,OBYYO";

    /// <summary>
    /// The board's rows with the given letters put in, each as "letter@column,row".
    /// </summary>
    private static string[] Board(params string[] letters)
    {
        // Split returns a new array on each call, so the edits below never touch Rows.
        string[] rows = Rows.Split(',');
        foreach (string letter in letters)
        {
            // The format allows only single-digit columns and rows. For "y@4,3", i is 4 and j is
            // 3, so row "OBYYO" becomes "OBYYy".
            int i = letter[2] - '0';
            int j = letter[4] - '0';
            rows[j] = rows[j].Substring(0, i) + letter[0] + rows[j].Substring(i + 1);
        }
        return rows;
    }

    /// <summary>
    /// Cells for the extra letters, each written as "letter{json with ' for \"}".
    /// </summary>
    private static Dictionary<char, string> Cells(params string[] cells)
    {
        // The key is the first character, so two cells for the same letter make ToDictionary
        // throw. For example, "a{'tile':'red','yeti':2}" maps 'a' to {"tile":"red","yeti":2}.
        return cells.ToDictionary(cell => cell[0], cell => cell.Substring(1).Replace('\'', '"'));
    }

    private void FirstMove()
    {
        Swap(2, 1, 2, 2);
    }

    /// <summary>
    /// Makes the second move as a player would, tapping one tile and then the other, once the board
    /// takes input again.
    /// </summary>
    private void TapSecondMove()
    {
        WaitForInput();
        Tap(At(1, 2));
        Tap(At(1, 3));
    }

    private int Goal(TaskType type)
    {
        // Single throws if the level has no task of this type, or more than one.
        return field.TaskController.GetTaskValues().Single(target => target.Type == type).Quantity;
    }

    private T[] Pieces<T>(bool hidden = false) where T : Component
    {
        // With hidden true, inactive components are counted too.
        return field.FieldGenerator.FieldParent.GetComponentsInChildren<T>(hidden);
    }

    /// <summary>
    /// Puts a piece in place of the tile at (i, j), which goes back to the pool.
    /// </summary>
    private void Place(BaseItem piece, ItemType type, int i, int j)
    {
        WaitForInput();
        // The board array is reached by reflection and written in place, so the field itself sees
        // the new piece.
        BaseItem[,] board = (BaseItem[,])typeof(FieldController).GetField("_mainField", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(field);
        // The old tile is released first, and its cell is then taken over by the new piece.
        field.PoolController.ReleaseItem(board[i, j] as MovingItem);
        piece.Init(new ItemCoords(i, j), field.FieldGenerator.FieldParent, type, field);
        board[i, j] = piece;
    }

    private static void IsAt(BaseItem piece, int i, int j)
    {
        Assert.Equal(new ItemCoords(i, j), piece.Coords);
        // A piece still moving has its new Coords but not yet its final local position, so it
        // fails this check.
        Assert.Equal(BaseItem.GetLocalPosition(piece.Coords), piece.transform.localPosition);
    }

    [Fact]
    public void AYetiOnALineIsChasedOffCountingItsGoalWhileTheOthersJumpToATileAroundThem()
    {
        // Yeti 2 stands on (1,1), inside the first move's red line. Yeti 1 stands on (4,3), which
        // no line reaches.
        Play(Level(Board("a@1,1", "y@4,3"), 20, "{\"yeti_1\":{\"count\":1},\"yeti_2\":{\"count\":1}}", GreenPurple, "",
            Cells("a{'tile':'red','yeti':2}", "y{'tile':'orange','yeti':1}")));
        Assert.Equal(2, Pieces<Yeti>().Length);
        Assert.True(At(1, 1).IsYetiItem());

        FirstMove();

        Assert.Equal(0, Goal(TaskType.yeti_2));
        Assert.Equal(1, Goal(TaskType.yeti_1));
        Assert.True(field.TaskController.GetCurrentPoints() >= 1000);
        Assert.Equal(ItemType.RedTile, At(1, 1).Type);
        Assert.False(At(1, 1).IsYetiItem());
        Yeti yeti = Pieces<Yeti>().Single();
        Assert.False(yeti.AlphaYeti);
        // This is the larger of the column and row distances, so the yeti has landed on one of the
        // eight cells around (4,3).
        Assert.Equal(1, Math.Max(Math.Abs(yeti.Coords.I - 4), Math.Abs(yeti.Coords.J - 3)));
        Assert.Same(yeti, At(yeti.Coords.I, yeti.Coords.J).GetYeti());
        Assert.False(At(4, 3).IsYetiItem());
        // Its Coords change at once, but the jump is animated for up to two seconds.
        Assert.True(StandIn.RunUntil(() => yeti.transform.localPosition == BaseItem.GetLocalPosition(yeti.Coords), 2f));
        NoExceptions();
    }

    [Fact]
    public void AHitElfClimbsARowAndOneHitOnTheTopRowIsCaughtCountingItsGoal()
    {
        // The red line in row 1 lies beside both elves. The elf on (1,0) is in the top row and is
        // caught, so the goal drops from 2 to 1; the elf on (3,2) climbs to (3,1).
        Play(Level(Board("E@1,0", "E@3,2"), 20, "{\"elf\":{\"count\":2}}", GreenPurple, "", Cells("E{'tile':'elf'}")));

        FirstMove();

        Assert.Equal(1, Goal(TaskType.elf));
        Elf elf = Pieces<Elf>().Single();
        StandIn.Run(1f);
        IsAt(elf, 3, 1);
        // Both cells the elves left hold a piece again.
        Assert.NotNull(At(1, 0));
        Assert.NotNull(At(3, 2));
        NoExceptions();
    }

    [Fact]
    public void ABirdOnALineIsFreedCountingItsGoalWhileTheOthersJumpUpARow()
    {
        Play(Level(Board("b@1,1", "o@4,3"), 20, "{\"bird\":{\"count\":2}}", GreenPurple, "",
            Cells("b{'tile':'bird_red'}", "o{'tile':'bird_orange'}")));
        Assert.True(At(1, 1).IsBirdToy());

        FirstMove();

        Assert.Equal(1, Goal(TaskType.bird));
        Fish bird = Pieces<Fish>().Single(fish => fish.IsBirdToy());
        Assert.Equal(ItemType.OrangeTile, bird.Type);
        // The orange bird, not on the line, has moved up one row from (4,3).
        IsAt(bird, 4, 2);
        Assert.Equal(ItemType.BlueTile, At(4, 3).Type);
        NoExceptions();
    }

    [Fact]
    public void ABirdOrAHitElfUnderATileThatCannotMoveAndABoxedYetiStayWhereTheyAre()
    {
        // Taped tiles sit above the bird at (0,3) and the elf at (4,1), and the yeti at (4,3) is
        // in a box.
        Play(Level(Board("T@0,2", "b@0,3", "U@4,0", "E@4,1", "z@4,3"), 20, "{\"red\":{\"count\":10}}", GreenPurple, "",
            Cells("T{'tile':'blue','tape':1}", "b{'tile':'bird_orange'}", "U{'tile':'yellow','tape':1}", "E{'tile':'elf'}",
                "z{'tile':'orange','yeti':1,'box':2}")));
        Fish bird = At(0, 3);
        // The boxed yeti is looked up with inactive components included.
        Yeti yeti = Pieces<Yeti>(true).Single();

        FirstMove();
        StandIn.Run(1f);

        IsAt(bird, 0, 3);
        Elf elf = Pieces<Elf>().Single();
        IsAt(elf, 4, 1);
        Assert.False(elf.IsNeedToMoveUp());
        IsAt(yeti, 4, 3);
        Assert.Same(yeti, At(4, 3).GetYeti());
        NoExceptions();
    }

    [Fact]
    public void ABirdOnTheTopRowEscapesAfterAMoveAndBuyingItBackContinuesTheLevel()
    {
        Play(Level(Board("b@0,0"), 20, "{\"bird\":{\"count\":2}}", GreenPurple, "", Cells("b{'tile':'bird_blue'}")));
        int coins = UserDataHolder.GetCoins();
        WaitForInput();
        // These are the same two cells FirstMove swaps, tapped here instead.
        Tap(At(2, 1));
        Tap(At(2, 2));

        Assert.True(StandIn.RunUntil(() => app.WindowsController.HasActiveWindow(WindowType.EscapedBird), 10f));
        StandIn.Run(1f);
        // The board takes no input while the escaped-bird window is open.
        Assert.True(field.GetInputLockedState());
        UnityEngine.Object.FindObjectOfType<EscapedBirdWindow>().BuyButton.Click();

        WaitForInput();
        // Buying the bird back costs 70 coins. The level goes on with one of its 20 moves spent,
        // and the bird is gone, counted toward its goal.
        Assert.Equal(coins - 70, UserDataHolder.GetCoins());
        Assert.Equal(1, Goal(TaskType.bird));
        Assert.DoesNotContain(Pieces<Fish>(), fish => fish.IsBirdToy());
        Assert.Equal(19, field.TaskController.GetCurrentMoves());
        Assert.Equal(0, app.WindowsController.WindowsCount());
        NoExceptions();
    }

    [Fact]
    public void AWreathIsCountedOnceEachOfItsPartsHasTakenThreeHits()
    {
        // A pair of crosses swapped in row 6 blows up the rows around it, the wreath in the last
        // two rows among them, and the next pair falls into row 6. New pieces come as socks,
        // which make no lines; the two line pieces far off keep a move possible.
        string[] rows = { "XX..H", "YO..H", "BY...", "XX...", "YO...", "OY...", "XX...", "WO...", "OB..." };
        // Step 0 with sock as the only factor makes every new piece a sock.
        string socks = ",\"drops\":{\"bag\":{\"ability\":true,\"targetInputs\":[true,true],\"step\":0,\"max\":99,\"maxOnField\":99,\"factors\":{\"sock\":1}}}";
        Play(Level(rows, 20, "{\"wreath\":{\"count\":1}}", GreenPurple, socks,
            Cells("X{'tile':'red','supertile':'double'}", "W{'tile':'blue','wreath':true}", "H{'tile':'blue','supertile':'hotizontal'}")));
        // Row 8, "WO...", holds the wreath's cell at (1,8).
        Wreath wreath = At(1, 8).GetWreath();
        Assert.True(At(1, 8).IsWreathBox());

        for (int hit = 1; hit <= 3; hit++)
        {
            Swap(0, 6, 1, 6);
            StandIn.Run(1f);
            // Each swap hits every part of the wreath once, so after hit n every part's State is
            // n.
            Assert.All(wreath.Items, part => Assert.Equal(hit, part.State));
        }

        Assert.True(StandIn.RunUntil(() => Goal(TaskType.wreath) == 0, 5f));
        Assert.Empty(Pieces<Wreath>());
        Assert.False(At(1, 8).IsWreathItem());
        NoExceptions();
    }

    [Fact]
    public void ADiamondIsTakenByALinePieceButNotByAMatchBesideIt()
    {
        // H makes the row-1 line a horizontal line piece, which clears all of row 1, including the
        // diamond at (4,1). The diamond at (2,0) only lies beside the match.
        Play(Level(Board("D@2,0", "H@1,1", "D@4,1"), 20, "{\"diamond\":{\"count\":2}}", GreenPurple, "",
            Cells("D{'tile':'diamond'}", "H{'tile':'red','supertile':'hotizontal'}")));

        FirstMove();

        Assert.Equal(1, Goal(TaskType.diamond));
        // The diamond at (2,0) has fallen into row 1, which the line cleared.
        IsAt(Pieces<Fish>().Single(fish => fish.Type == ItemType.Diamond), 2, 1);
        NoExceptions();
    }

    [Fact]
    public void IceCracksALayerForEachMatchOverItWhileTapeAndABoxGiveWayToTheirOwnHits()
    {
        // Row 1 becomes "xijtO". Swapping j down leaves i, R and t as the red line, with the box
        // at (0,1) beside it.
        Play(Level(Board("x@0,1", "i@1,1", "j@2,1", "t@3,1"), 20, "{\"ice\":{\"count\":3}}", GreenPurple, "",
            Cells("x{'tile':'orange','box':1}", "i{'tile':'red','ice':1}", "j{'tile':'yellow','ice':2}", "t{'tile':'red','tape':1}")));
        Fish taped = At(3, 1);
        Assert.True(taped.IsInAquarium());
        Assert.True(At(0, 1).IsBox());

        FirstMove();
        StandIn.Run(1f);

        // The goal counts ice layers: 1 + 2 = 3, and two have cracked, leaving 1.
        Assert.Equal(1, Goal(TaskType.back));
        Jar ice = Pieces<Jar>().Single();
        Assert.Equal(new ItemCoords(2, 1), ice.Coords);
        Assert.Equal("ice1", ice.MainSprite.SpriteName);
        // Its tape is gone, but the tile at (3,1) stays in place.
        Assert.Same(taped, At(3, 1));
        Assert.False(taped.IsInAquarium());
        Assert.False(At(0, 1).IsBox());
        NoExceptions();
    }

    [Fact]
    public void ADownItemReachingABagFallsIntoItCountingItsGoal()
    {
        // targetOutputs marks only column 3 as an exit.
        Play(Level(Board("s@3,2"), 20, "{\"bag\":{\"count\":2}}", GreenPurple, ",\"targetOutputs\":[false,false,false,true,false]",
            Cells("s{'tile':'sock'}")));

        FirstMove();
        Assert.Equal(2, Goal(TaskType.down));
        // The first line is in row 1, above the sock, so the sock does not move.
        IsAt(Pieces<DownItem>().Single(), 3, 2);

        // The yellow line in row 3 clears (3,3) under the sock. The sock then falls into the last
        // row at column 3 and out into the bag.
        TapSecondMove();
        WaitForInput();

        Assert.Equal(1, Goal(TaskType.down));
        Assert.Empty(Pieces<DownItem>());
        Assert.True(field.TaskController.GetCurrentPoints() >= 5000);
        NoExceptions();
    }

    [Fact]
    public void GeneratorsSpawnTheirPieceEveryStepTilesUpToTheirMaximum()
    {
        // Each swap of (2,4) with (2,5) makes a line in the last row of the first three columns,
        // whose tiles fall into the next one; socks come down the second column, through its holes.
        // The fourth column is holes; the pieces come in the last three, which no line reaches.
        string[] rows = { "O.Y.RYB", "R.R.BOL", "YBO.RYB", "OOB.BOR", "BBR.RYH", "RRY.BOI" };
        // Each swap clears three tiles, which is the step of 3 for every generator, so each swap
        // spawns at most one of each piece. Socks come in through column 1 only, up to 2 in all.
        // Birds and yetis are capped at 2 by maxCount, the elf at 1.
        string generators = ",\"drops\":{\"bag\":{\"ability\":true,\"targetInputs\":[false,true],\"step\":3,\"max\":2,\"maxOnField\":5,\"factors\":{\"sock\":1}}}"
            + ",\"BirdToyGenerators\":[{\"type\":\"bird\",\"col\":5,\"row\":5,\"maxCount\":2,\"maxOnField\":0,\"step\":3,\"factor\":{\"bird_green\":1}}]"
            + ",\"ElfGenerators\":[{\"type\":\"elf\",\"col\":4,\"row\":5,\"maxCount\":1,\"maxOnField\":0,\"step\":3}]"
            + ",\"YetiGenerators\":[{\"type\":\"yeti\",\"col\":6,\"row\":1,\"maxCount\":2,\"maxOnField\":0,\"step\":3,\"factor\":{\"1\":1}}]";
        Play(Level(rows, 20, "{\"red\":{\"count\":50}}", GreenPurple, generators,
            Cells("L{'lair':true}", "H{'tile':'blue','supertile':'hotizontal'}", "I{'tile':'red','supertile':'hotizontal'}")));
        Func<string> spawned = () => string.Join(",", Pieces<Fish>().Count(fish => fish.IsBirdToy()), Pieces<Elf>().Length,
            Pieces<Yeti>().Length, Pieces<DownItem>().Length);
        Assert.Equal("0,0,0,0", spawned());

        // By the third swap every maximum has been reached, so the counts stay the same.
        foreach (string expected in new[] { "1,1,1,1", "2,1,2,2", "2,1,2,2" })
        {
            Swap(2, 4, 2, 5);
            Assert.Equal(expected, spawned());
        }
        // The only bird factor is bird_green, so every bird spawns on a green tile.
        Assert.Equal(ItemType.GreenTile, Pieces<Fish>().First(fish => fish.IsBirdToy()).Type);
        // The elf stays on its generator's cell.
        Assert.Equal(new ItemCoords(4, 5), Pieces<Elf>().Single().Coords);
        NoExceptions();
    }

    [Fact]
    public void AnEchinusCountsDownEachMoveUnlessItsTileIsMatchedAndReachingZeroLosesTheLevel()
    {
        Play(Level(Board(), 20, "{\"red\":{\"count\":10}}", GreenPurple));
        WaitForInput();
        // The echinus at (1,1) is inside the first move's red line, so it is matched rather than
        // counting down.
        At(1, 1).SetEchinusState(1);
        Fish echinus = At(4, 2);
        echinus.SetEchinusState(2);

        FirstMove();
        // It started at 2 and lost one step to the first move. The second move brings it to zero.
        Assert.Equal(1, echinus.GetEchinusSteps());
        Assert.Equal("1", echinus.EchinusText.text);

        TapSecondMove();
        Assert.True(StandIn.RunUntil(() => app.WindowsController.HasActiveWindow(WindowType.LooseLevel), 10f));
        Assert.False(app.WindowsController.HasActiveWindow(WindowType.EndMoves));
        // Both moves of 20 were spent when the level was lost, and no out-of-moves window opened.
        Assert.Equal(18, field.TaskController.GetCurrentMoves());
        NoExceptions();
    }

    [Fact]
    public void AStoneLosesALevelForEachMatchBesideItAndItsCellRefillsWhenItBreaks()
    {
        Play(Level(Board(), 20, "{\"red\":{\"count\":10}}", GreenPurple));
        foreach (int level in new[] { 1, 2 })
        {
            Stone stone = field.FieldGenerator.GenerateStone();
            stone.ChangeLevel(level);
            // The level-1 stone goes to (0,1) and the level-2 stone to (4,1), on either side of
            // the row-1 red line.
            Place(stone, ItemType.Stone, level == 1 ? 0 : 4, 1);
        }

        FirstMove();

        Stone left = Pieces<Stone>().Single();
        Assert.Equal(new ItemCoords(4, 1), left.Coords);
        Assert.Equal(1, left.Level);
        Assert.Equal("Stone", left.MainSprite.SpriteName);
        // The level-1 stone at (0,1) broke, and its cell was refilled with a tile.
        Assert.Equal(ItemType.BlueTile, At(0, 1).Type);
        Assert.True(field.TaskController.GetCurrentPoints() >= 800);
        NoExceptions();
    }

    [Fact]
    public void ABossHitByAMatchStaysStunnedAndOneNotHitFliesToAnotherTile()
    {
        Play(Level(Board(), 20, "{\"red\":{\"count\":10}}", GreenPurple));
        Boss boss = field.FieldGenerator.GenerateBoss();
        // (0,1) lies beside the first move's red line but not beside the second move's line in row
        // 3.
        Place(boss, ItemType.Boss, 0, 1);

        FirstMove();
        IsAt(boss, 0, 1);
        Assert.Equal("boss_stun", boss.MainSprite.SpriteName);

        TapSecondMove();
        WaitForInput();

        // The second move left the boss unhit, so it has flown off (0,1), and 624 checks that its
        // old cell was refilled.
        Assert.NotEqual(new ItemCoords(0, 1), boss.Coords);
        IsAt(boss, boss.Coords.I, boss.Coords.J);
        Assert.NotNull(At(0, 1));
        NoExceptions();
    }

    [Fact]
    public void OilHitByAMatchGoesWithItsTileAndOilNotHitDuringAMoveSpreadsToATileBesideIt()
    {
        Play(Level(Board(), 20, "{\"red\":{\"count\":10}}", GreenPurple));
        WaitForInput();
        At(0, 1).SetOilState(true);
        At(0, 2).SetOilState(true);
        Func<Fish[]> oiled = () => Pieces<Fish>().Where(fish => fish.IsInOil()).ToArray();

        FirstMove();
        Assert.Equal(new ItemCoords(0, 2), oiled().Single().Coords);
        Assert.True(field.TaskController.GetCurrentPoints() >= 500);

        TapSecondMove();
        WaitForInput();

        Fish spread = oiled().Single(fish => fish.Coords.I != 0 || fish.Coords.J != 2);
        // Column 0 has no column to its left, so |I| is the column distance. A result of 1 means
        // the oil spread to (0,1), (0,3) or (1,2).
        Assert.Equal(1, Math.Abs(spread.Coords.I) + Math.Abs(spread.Coords.J - 2));
        NoExceptions();
    }

    [Fact]
    public void ASpiritTakesATileOfItsColourBesideItAfterAMove()
    {
        Play(Level(Board(), 20, "{\"red\":{\"count\":10}}", GreenPurple));
        Spirit spirit = field.FieldGenerator.GenerateSpirit();
        // The spirit takes (0,2), whose neighbour (1,2) is yellow.
        Place(spirit, ItemType.SpiritYellow, 0, 2);

        FirstMove();

        // The spirit has moved onto the yellow tile at (1,2) and counts it.
        IsAt(spirit, 1, 2);
        Assert.Equal(1, spirit.Count);
        Assert.Equal(ItemType.OrangeTile, At(0, 2).Type);
        NoExceptions();
    }
}
