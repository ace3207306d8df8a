using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    [Fact]
    public void WonLevelIsReadBackAfterPlayerPrefsReload()
    {
        UserDataHolder.LoadUserData();
        LevelEndData win = new LevelEndData();
        win.IsWin = true;
        win.Type = LevelType.Normal;
        win.Season = 0;
        win.LevelNumber = 4;
        win.Points = 1234;
        win.Stars = 2;
        UserDataHolder.EndBattle(win);

        StandIn.Reset();
        UserDataHolder.LoadUserData();

        Assert.Equal(1234, UserDataHolder.GetScoreForLevel(0, 4));
        Assert.Equal(2, UserDataHolder.GetStarsForLevel(0, 4));
        Assert.True(UserDataHolder.IsLevelPassed(0, 4));
        Assert.False(UserDataHolder.IsLevelPassed(0, 5));
    }
}
