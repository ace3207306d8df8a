using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The board: the game is given its own levels the way it loads a stored remote set, starts as the
/// program does, and reaches the game scene through StartBattle; taps go to the pieces as a touch
/// would. Rows are written top to bottom, one letter a tile (Red, Blue, Yellow, Orange, Green,
/// Purple), '.' a hole, '?' a random tile; new tiles come in green and purple (and red where no
/// red is counted), so they never count for a goal a test checks.
/// </summary>
public class BoardTests : FieldTest
{
    // No line; swapping (2,0) with (3,0) makes a red line at the top, (4,4) with (5,4) no line.
    internal static readonly string[] Plain =
    {
        "RRYROYBYB", "YBBOYYBBY", "YOOYOOYBY", "BBYOOBBOO", "OYBOBYYOB",
        "YYOYOOBYY", "OBYYOOYOY", "BYOOBYOOB", "BOOYYOOYO",
    };

    // Swapping (2,7) with (2,8) makes four reds in the last row; then (3,7) with (2,7) puts the
    // line piece in a column of three, and every orange on the board is in the last row.
    private static readonly string[] Line =
    {
        "BBYYBYBBY", "BYYBBYBYY", "YBBYYBYBB", "YBYYBBYBY", "BYYBBYBYB",
        "BYBBYBYBB", "YBRRYYBYY", "BYRBBYYBB", "RRYROBOYO",
    };

    // Swapping (2,7) with (2,8) makes five yellows in the last row; (7,0) with (7,1) makes blue
    // lines crossing at (7,1); the oranges are not refilled.
    private static readonly string[] Bomb =
    {
        "BYYBYYBBY", "YYBBYBBOY", "YBBYBBYBB", "BYYBOYBBY", "BYBBYBBYY",
        "YBYYBBYBB", "YYBYBYBYO", "BBYBYYBBY", "YYOYYBYYB",
    };

    [Fact]
    public void TheBoardIsBuiltAsTheLevelSays()
    {
        Play(Level(Plain, 20, "{\"red\":{\"count\":10}}", GreenPurple));

        for (int j = 0; j < 9; j++)
        {
            Assert.Equal(Plain[j], new string(Enumerable.Range(0, 9).Select(i => Letter(At(i, j))).ToArray()));
        }
        Assert.Equal(new Vector3(140f, -210f, 0f), At(2, 3).transform.localPosition);
        Assert.Equal(20, field.TaskController.GetCurrentMoves());
        Assert.Equal(10, Target(TaskColor.red));
        NoExceptions();
    }

    [Fact]
    public void AReadyMadeLineIsBrokenWithAColourOfTheLevelsDataOrRefill()
    {
        Play(Level(new[] { "GRRRG", "BGBGB" }, 20, "{\"red\":{\"count\":10}}", "{\"red\":1,\"green\":1}"));

        Fish[] fishes = field.FieldGenerator.FieldParent.GetComponentsInChildren<Fish>();
        Assert.NotEqual("RRR", new string(Enumerable.Range(1, 3).Select(i => Letter(At(i, 0))).ToArray()));
        Assert.All(fishes, fish => Assert.Contains(fish.Type, new[] { ItemType.RedTile, ItemType.GreenTile, ItemType.BlueTile }));
        NoExceptions();
    }

    [Fact]
    public void AMatchingSwapDestroysTheLineScoresCountsTheGoalRefillsAndUsesAMove()
    {
        Play(Level(Plain, 20, "{\"red\":{\"count\":10}}", GreenPurple));

        Swap(2, 0, 3, 0);

        Assert.Equal(7, Target(TaskColor.red));
        Assert.True(field.TaskController.GetCurrentPoints() >= 900);
        Assert.Equal(19, field.TaskController.GetCurrentMoves());
        Assert.Equal('Y', Letter(At(3, 0)));
        for (int i = 0; i < 3; i++)
        {
            Assert.Contains(At(i, 0).Type, new[] { ItemType.GreenTile, ItemType.PurpleTile });
            Assert.Equal(BaseItem.GetLocalPosition(new ItemCoords(i, 0)), At(i, 0).transform.localPosition);
        }
        Assert.Equal(81, field.FieldGenerator.FieldParent.GetComponentsInChildren<Fish>().Length);
        NoExceptions();
    }

    [Fact]
    public void ASwapThatMakesNoLineIsUndoneAndCostsNothingWhileTheLastMoveEndsTheMoves()
    {
        Play(Level(Plain, 1, "{\"red\":{\"count\":10}}", GreenPurple));
        Fish first = At(4, 4);
        Fish second = At(5, 4);
        Fish elsewhere = At(0, 0);
        WaitForInput();
        Tap(elsewhere);
        Assert.True(elsewhere.SelectionIndicator.activeSelf);

        Swap(4, 4, 5, 4);

        Assert.False(elsewhere.SelectionIndicator.activeSelf);
        Assert.Same(elsewhere, At(0, 0));
        Assert.Same(first, At(4, 4));
        Assert.Same(second, At(5, 4));
        Assert.Equal(BaseItem.GetLocalPosition(new ItemCoords(5, 4)), second.transform.localPosition);
        Assert.Equal(1, field.TaskController.GetCurrentMoves());
        Assert.Equal(0, field.TaskController.GetCurrentPoints());

        Tap(At(2, 0));
        Tap(At(3, 0));
        Assert.True(StandIn.RunUntil(() => app.WindowsController.HasActiveWindow(WindowType.EndMoves), 10f));
        Assert.Equal(0, field.TaskController.GetCurrentMoves());
        NoExceptions();
    }

    [Fact]
    public void FourInALineMakeALinePieceThatClearsItsRowWhenMatched()
    {
        Play(Level(Line, 20, "{\"orange\":{\"count\":5}}", GreenPurpleRed));

        Swap(2, 7, 2, 8);

        Assert.Equal(FigureType.LongHorizontal, At(2, 8).GetSuperType());
        Assert.Equal(ItemType.RedTile, At(2, 8).Type);
        Assert.Equal("BYRBOBOYO", new string(Enumerable.Range(0, 9).Select(i => Letter(At(i, 8))).ToArray()));
        Assert.Equal(5, Target(TaskColor.orange));

        Swap(3, 7, 2, 7);

        Assert.Equal(2, Target(TaskColor.orange));
        Assert.Equal(18, field.TaskController.GetCurrentMoves());
        Assert.DoesNotContain(field.FieldGenerator.FieldParent.GetComponentsInChildren<Fish>(), fish => fish.Type == ItemType.OrangeTile);
        NoExceptions();
    }

    [Fact]
    public void FiveInALineMakeAColourBombCrossingLinesACrossAndTheBombTakesEveryTileOfItsPartnersColour()
    {
        Play(Level(Bomb, 20, "{\"orange\":{\"count\":50}}", GreenPurpleRed));

        Swap(2, 7, 2, 8);
        Assert.Equal(ItemType.RunFish, At(2, 8).Type);
        Assert.Equal(FigureType.SuperLong, At(2, 8).GetSuperType());

        Swap(7, 0, 7, 1);
        Assert.Equal(FigureType.Cross, At(7, 3).GetSuperType());
        Assert.Equal(ItemType.BlueTile, At(7, 3).Type);
        int oranges = field.FieldGenerator.FieldParent.GetComponentsInChildren<Fish>().Count(fish => fish.Type == ItemType.OrangeTile);

        Swap(2, 8, 2, 7);
        Assert.DoesNotContain(field.FieldGenerator.FieldParent.GetComponentsInChildren<Fish>(), fish => fish.Type == ItemType.OrangeTile);
        Assert.Equal(50 - oranges, Target(TaskColor.orange));
        Assert.Equal(17, field.TaskController.GetCurrentMoves());
        NoExceptions();
    }

    [Fact]
    public void MeetingTheGoalsWithMovesLeftRecordsStarsAndScore()
    {
        Play(Level(Plain, 20, "{\"red\":{\"count\":3}}", GreenPurple));

        // A drag: pressed on one tile, the pointer enters its neighbour.
        WaitForInput();
        Input.SetMouse(Vector3.zero, true);
        Tap(At(2, 0));
        At(3, 0).gameObject.SendMessage("OnMouseEnter");
        Input.SetMouse(Vector3.zero, false);

        Assert.True(StandIn.RunUntil(() => UserDataHolder.GetScoreForLevel(0, 3) > 0, 20f));
        Assert.True(field.TaskController.GetIsWinState());
        // Each of the 19 moves left turns into 3000 points.
        Assert.True(UserDataHolder.GetScoreForLevel(0, 3) >= 900 + 19 * 3000);
        Assert.Equal(2, UserDataHolder.GetStarsForLevel(0, 3));
        Assert.True(app.WindowsController.HasActiveWindow(WindowType.WinLevel));
        NoExceptions();
    }

    [Fact]
    public void ABoardWithNoPossibleMoveIsMixedAndFiveMixesInARowLoseTheLevel()
    {
        Play(Level(new[] { "RB", "YO" }, 20, "{\"red\":{\"count\":1}}", GreenPurple));

        Assert.True(StandIn.RunUntil(() => app.WindowsController.HasActiveWindow(WindowType.LooseLevel), 10f));
        Assert.True(app.WindowsController.HasActiveWindow(WindowType.LooseLevel));
        Assert.Equal(20, field.TaskController.GetCurrentMoves());
        NoExceptions();
    }

    [Fact]
    public void ALevelWithHolesAndBagsIsBuiltAsItsDataSays()
    {
        string[] rows = { "??????.?", "????????", "???.????", "????????", "????????", "????????", "?.??????", "?.??????" };
        Play(Level(rows, 20, "{\"bag\":{\"count\":1}}", GreenPurpleRed, ",\"targetOutputs\":[false,true,false,true,false,false,false,false]"));

        Func<int, int, bool> cell = (i, j) => i >= 0 && i < 8 && j >= 0 && j < 8 && rows[j][i] != '.';
        FieldGenerator generator = field.FieldGenerator;
        Assert.Equal(new Vector3(35f, -35f, 0f), generator.FieldParent.localPosition);
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                FieldOutlineController outline = generator.Outlines[j].Item[i];
                bool on = cell(i, j);
                Assert.Equal(on && !cell(i, j - 1), outline.Top.activeSelf);
                Assert.Equal(on && !cell(i + 1, j), outline.Right.activeSelf);
                Assert.Equal(on && !cell(i, j + 1), outline.Bottom.activeSelf);
                Assert.Equal(on && !cell(i - 1, j), outline.Left.activeSelf);
                if (i < 8 && j < 8)
                {
                    Assert.Equal(on, generator.BackgroundLines[j].Item[i].activeSelf);
                    Assert.Equal(on ? typeof(Fish) : typeof(Hole), generator.FieldParent.GetComponentsInChildren<BaseItem>()
                        .Single(item => item.Coords.I == i && item.Coords.J == j && !(item is Jar)).GetType());
                }
            }
        }

        // A bag rises a row for each empty cell at the bottom of its column: the row past the
        // level's last and, in column 1, two holes.
        Assert.True(generator.BagsParent.activeSelf);
        for (int i = 0; i < 9; i++)
        {
            Assert.Equal(i == 1 || i == 3, generator.BagsLine.Item[i].activeSelf);
        }
        Assert.Equal(-630f + 3 * 70f, generator.BagsLine.Item[1].transform.localPosition.y);
        Assert.Equal(-630f + 70f, generator.BagsLine.Item[3].transform.localPosition.y);
        NoExceptions();
    }
}
