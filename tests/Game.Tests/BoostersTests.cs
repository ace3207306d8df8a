/*
 * Each test starts a level from the Cascade board through PlayCascade, which also stores the
 * level's BonusesController. It then uses a booster by clicking its bar button and tapping tiles
 * as a touch would. Most tests wait for input to unlock and for the ButtonsGroup to show again
 * before checking the result. They check the board, the booster count both in UserDataHolder and
 * as saved by PlayerPrefsSaver, and the moves left. Using a booster never costs a move here; only
 * the dragon test's swap does.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The boosters on a level past the Bonuses tutorial, used from the booster bar; a fresh player
/// has one of each. New tiles come in green and purple, which the board has none of, or, where
/// long cascades would follow, in every colour.
/// </summary>
public class BoostersTests : FieldTest
{
    private const string Reds = "{\"red\":{\"count\":50}}";
    /// <summary>
    /// Every colour has weight 1 in the refill, so new tiles can make fresh lines; the tornado and
    /// dragon tests use it.
    /// </summary>
    private const string AllColours = "{\"red\":1,\"green\":1,\"blue\":1,\"yellow\":1,\"purple\":1,\"orange\":1}";

    // No line. Swapping (3,8) with (4,8) makes two columns of three; as the columns fall, each of
    // the six lower rows makes two lines: twelve combinations in one cascade.
    private static readonly string[] Cascade =
    {
        "YBYOYBBOY", "RBYYOYOBR", "ORBBROBBO", "BOOYOYYRY", "BYYOROOYR",
        "YBBOYRRYB", "BYYRBOORO", "BOORBRRYB", "ROOBRYYRR",
    };

    /// <summary>
    /// Set by PlayCascade; a test that reads it first would get null.
    /// </summary>
    private BonusesController bonuses;

    /// <summary>
    /// The order matters: Play builds the level, its BonusesController is read, then WaitForInput
    /// lets clicks and taps reach a board that takes input.
    /// </summary>
    private void PlayCascade(string refill = GreenPurple)
    {
        Play(Level(Cascade, 20, Reds, refill));
        bonuses = field.BonusesController;
        WaitForInput();
    }

    /// <summary>
    /// The Cascade board holds only red, blue, yellow and orange, so under the default green/purple
    /// refill any other type came in as a refill.
    /// </summary>
    private static bool IsNew(Fish fish)
    {
        return fish.Type != ItemType.RedTile && fish.Type != ItemType.BlueTile && fish.Type != ItemType.YellowTile && fish.Type != ItemType.OrangeTile;
    }

    /// <summary>
    /// All 81 tile types row by row, comma-joined; n = 10 reads At(1, 1).
    /// </summary>
    private string Board()
    {
        return string.Join(",", Enumerable.Range(0, 81).Select(n => At(n % 9, n / 9).Type));
    }

    [Fact]
    public void TheHoopDestroysThePickedTileAndTakesOneSavedBoosterAndAtZeroTheBuyWindowOpens()
    {
        PlayCascade();

        bonuses.TailButton.Click();
        Assert.True(field.GetSelectionModeState());
        Tap(At(0, 0));
        Assert.True(field.GetInputLockedState());
        WaitForInput();
        Assert.True(StandIn.RunUntil(() => bonuses.ButtonsGroup.activeSelf, 5f));

        // Only the picked tile is replaced: the rest of row 0 still reads Cascade[0] from its
        // second letter.
        Assert.True(IsNew(At(0, 0)));
        Assert.Equal("BYOYBBOY", new string(Enumerable.Range(1, 8).Select(i => Letter(At(i, 0))).ToArray()));
        Assert.Equal(0, UserDataHolder.GetBonus(BonusTypes.Single));
        // The spent hoop is written to the saved data as well as held in memory.
        Assert.Equal(0, PlayerPrefsSaver.ReadUserData().SingeBonus);
        Assert.Equal(20, field.TaskController.GetCurrentMoves());

        // With the one saved hoop spent, the click opens the BuyBonus window instead of starting a
        // selection.
        bonuses.TailButton.Click();
        Assert.True(app.WindowsController.HasActiveWindow(WindowType.BuyBonus));
        Assert.False(field.GetSelectionModeState());
        NoExceptions();
    }

    [Fact]
    public void CancellingASelectionOrTheHandsSecondPickSpendsNothing()
    {
        PlayCascade();

        // The magic wand hides the booster bar while it waits for a tap; Cancel gives the bar back
        // with the booster unspent.
        bonuses.MagicWandButton.Click();
        Assert.False(bonuses.ButtonsGroup.activeSelf);
        bonuses.CancelButton.Click();
        Assert.False(field.GetSelectionModeState());
        Assert.True(bonuses.ButtonsGroup.activeSelf);
        Assert.Equal(1, UserDataHolder.GetBonus(BonusTypes.Line));

        // The hand gives back the tile it carries.
        Fish carried = At(2, 2);
        // The first tap lifts the tile onto the Hand; cancelling puts it back at its own cell and
        // keeps input unlocked.
        bonuses.HandButton.Click();
        Tap(carried);
        Assert.True(StandIn.RunUntil(() => field.GetSelectionModeState(), 5f));
        Assert.Same(bonuses.Hand.transform, carried.transform.parent);
        bonuses.CancelButton.Click();
        Assert.Same(carried, At(2, 2));
        Assert.Equal(BaseItem.GetLocalPosition(new ItemCoords(2, 2)), carried.transform.localPosition);
        Assert.Equal(1, UserDataHolder.GetBonus(BonusTypes.Replacer));
        Assert.False(field.GetInputLockedState());
        NoExceptions();
    }

    [Fact]
    public void TheMagicWandClearsThePickedColumn()
    {
        PlayCascade();

        bonuses.MagicWandButton.Click();
        Tap(At(0, 4));
        WaitForInput();
        Assert.True(StandIn.RunUntil(() => bonuses.ButtonsGroup.activeSelf, 5f));

        // Tapping (0,4) clears column 0, so all nine of its cells are new, while the rest of row 4
        // is unchanged.
        Assert.All(Enumerable.Range(0, 9), j => Assert.True(IsNew(At(0, j))));
        Assert.Equal(Cascade[4].Substring(1), new string(Enumerable.Range(1, 8).Select(i => Letter(At(i, 4))).ToArray()));
        Assert.Equal(0, PlayerPrefsSaver.ReadUserData().LineBonus);
        NoExceptions();
    }

    [Fact]
    public void TheTornadoMixesTheBoardAndLeavesAMove()
    {
        PlayCascade(AllColours);
        // Snapshot to show the tornado changed the board, without asking how.
        string before = Board();

        bonuses.TornadoButton.Click();
        Tap(At(4, 4));
        Assert.True(field.GetInputLockedState());
        WaitForInput();
        Assert.True(StandIn.RunUntil(() => bonuses.ButtonsGroup.activeSelf, 5f));

        Assert.NotEqual(before, Board());
        Assert.False(app.WindowsController.HasActiveWindow(WindowType.LooseLevel));
        Assert.Equal(20, field.TaskController.GetCurrentMoves());
        Assert.Equal(0, PlayerPrefsSaver.ReadUserData().Tornados);
        NoExceptions();
    }

    [Fact]
    public void TheTornadoSpinsUntilTheMixedBoardIsStill()
    {
        PlayCascade(AllColours);

        bonuses.TornadoButton.Click();
        Tap(At(4, 4));
        // Waits up to 10 seconds for the Tornado object to go inactive, then expects input
        // unlocked and the bar back.
        Assert.True(StandIn.RunUntil(() => !field.Tornado.gameObject.activeSelf, 10f));
        Assert.False(field.GetInputLockedState());
        Assert.True(bonuses.ButtonsGroup.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TheHandSwapsTheTwoPickedTilesWithNoLine()
    {
        PlayCascade();
        // Opposite corners: the hand swaps any two tiles, not just neighbours, and with no line
        // made they stay swapped.
        Fish first = At(0, 0);
        Fish second = At(8, 8);

        bonuses.HandButton.Click();
        Tap(first);
        Assert.True(StandIn.RunUntil(() => field.GetSelectionModeState(), 5f));
        Tap(second);
        WaitForInput();
        Assert.True(StandIn.RunUntil(() => bonuses.ButtonsGroup.activeSelf, 5f));

        Assert.Same(first, At(8, 8));
        Assert.Same(second, At(0, 0));
        Assert.Equal(BaseItem.GetLocalPosition(new ItemCoords(8, 8)), first.transform.localPosition);
        Assert.Equal(BaseItem.GetLocalPosition(new ItemCoords(0, 0)), second.transform.localPosition);
        Assert.Equal(0, PlayerPrefsSaver.ReadUserData().Hands);
        Assert.Equal(20, field.TaskController.GetCurrentMoves());
        NoExceptions();
    }

    [Fact]
    public void CascadesChargeTheDragonAndAtTenItDamagesItsTargets()
    {
        PlayCascade(AllColours);
        // This swap sets off the twelve-combination cascade, which charges the dragon to at least
        // 10; it also uses the one move that leaves 19.
        Swap(3, 8, 4, 8);
        Assert.True(bonuses.Dragon.GetCounter() >= 10);
        int points = field.TaskController.GetCurrentPoints();

        bonuses.DragonButton.Click();
        Assert.Equal(0, bonuses.Dragon.GetCounter());
        Assert.True(field.GetInputLockedState());
        WaitForInput();

        // Each flame particle scores at least 10 points, and the 81 cells are full again once
        // input unlocks.
        Assert.True(field.TaskController.GetCurrentPoints() >= points + 10 * bonuses.Dragon.Particles.Length);
        Assert.All(bonuses.Dragon.Particles, flame => Assert.False(flame.gameObject.activeSelf));
        Assert.Equal(19, field.TaskController.GetCurrentMoves());
        Assert.Equal(81, field.FieldGenerator.FieldParent.GetComponentsInChildren<Fish>().Length);
        NoExceptions();
    }
}
