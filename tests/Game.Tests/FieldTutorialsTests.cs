/*
 * Checks the field tutorials of the first two bundled levels. Steps feeds a level from the bundled
 * levels.json back through FieldTest.Play at its own index and keeps that board's tutorials
 * controller in a field. Each test then taps the shown pieces and follows the steps, the hints,
 * the booster lock and the closing group as they show or hide.
 */
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The field tutorials of the first levels, on the bundled level set.
/// </summary>
public class FieldTutorialsTests : FieldTest
{
    /// <summary>
    /// Filled by Steps and read by the tests afterwards, so Steps must run before any use.
    /// </summary>
    private FieldTutorialsContoller tutorials;

    /// <summary>
    /// Plays the bundled level of this index and returns the steps of its tutorial.
    /// </summary>
    private TutorialStepObject[] Steps(int level, FieldTutorialType type)
    {
        JsonNode set = JsonNode.Parse(File.ReadAllText(Path.Combine(StandIn.ResourcesPath, "levels.json")));
        // The level is passed unchanged and at its own index, so Play stores it in its own slot
        // and the real tutorial board runs, not Play's default fourth level.
        Play(set["data"]["seasons"][0]["levels"][level].ToJsonString(), level);
        tutorials = field.TutorialsController;
        // The tutorial type's numeric value indexes the Tutorials array.
        return tutorials.Tutorials[(int)type].Steps;
    }

    [Fact]
    public void TheFirstLevelShowsTheThreeInALineStepAndItsHintsTheSwapHidesItAndTheMoveEndsItWithBoostersLocked()
    {
        TutorialStepObject step = Steps(0, FieldTutorialType.ThreeInLine)[0];

        Assert.True(step.Root.activeSelf);
        Assert.Equal(LangManager.GetText(LangElement.tutorial1_text1), step.TextMesh.Text);
        // The mask leaves the three by two cells of the swap open.
        Assert.Equal((11 * 11 - 6) * 6, step.Root.GetComponentInChildren<MeshFilter>().mesh.triangles.Length);
        // The hint lifts the two pieces of the swap and leaves the neighbouring piece at (3, 3) at
        // rest.
        Assert.True(StandIn.RunUntil(() => At(4, 3).MainGraphicsTransform.localPosition.y > 5f, 1f));
        Assert.True(At(4, 4).MainGraphicsTransform.localPosition.y > 0f);
        Assert.Equal(0f, At(3, 3).MainGraphicsTransform.localPosition.y);

        BonusesController bonuses = field.BonusesController;
        Assert.False(bonuses.TailButton.gameObject.activeSelf);
        Assert.True(bonuses.TailCover.activeSelf);
        Assert.Equal(string.Format(LangManager.GetText(LangElement.GameFieldBonusDisabledLabel), 3), bonuses.TailAvailableText.Text);
        WaitForInput();
        // The booster button is hidden and covered, so a click on it must not switch the board
        // into selection mode.
        bonuses.TailButton.Click();
        Assert.False(field.GetSelectionModeState());

        Tap(At(4, 3));
        Tap(At(4, 4));
        Assert.True(StandIn.RunUntil(() => !step.Root.activeSelf, 5f));
        // The closing group does not appear as the step hides; it appears later, after the move's
        // falls.
        Assert.False(tutorials.YourselfGroup.activeSelf);
        Assert.True(StandIn.RunUntil(() => tutorials.YourselfGroup.activeSelf, 20f));
        Assert.Equal(LangManager.GetText(LangElement.TutorialEnd), tutorials.YourselfText.Text);
        Assert.True(tutorials.GetTutorialState());
        NoExceptions();
    }

    [Fact]
    public void TheEndOfAMoveShowsTheNextStep()
    {
        TutorialStepObject[] steps = Steps(1, FieldTutorialType.Combos);
        WaitForInput();

        Tap(At(3, 3));
        Tap(At(3, 4));
        // The second step appears only once the move has ended, hence the longer wait.
        Assert.True(StandIn.RunUntil(() => steps[1].Root.activeSelf, 20f));

        Assert.False(steps[0].Root.activeSelf);
        Assert.Equal(LangManager.GetText(LangElement.tutorial2_text2), steps[1].TextMesh.Text);
        Assert.False(tutorials.YourselfGroup.activeSelf);
        // The tutorial is not finished after its first move, unlike the first level's one-step
        // tutorial.
        Assert.False(tutorials.GetTutorialState());
        NoExceptions();
    }
}
