using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MapTests
{
    /// <summary>
    /// Map tests save the player's progress, start the app as the program does and go from the menu to
    /// the map as its Play button does. The map's statics are those of a new process.
    /// </summary>
    public abstract class MapTest : GameTest
    {
        protected AppController App;
        protected MapGUIController Map;

        protected MapTest()
        {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
            ViralController.ReportClearFriends();
        }

        /// <summary>
        /// Saved progress: the seasons before `season` passed and opened, then `level` levels passed
        /// with `stars` stars each; 5 lives, 250 coins, today's gift taken.
        /// </summary>
        protected static UserData Progress(int season, int level, int stars)
        {
            UserData data = new UserData();
            for (int s = 0; s <= season; s++)
            {
                for (int i = 0; i < (s < season ? 20 : level); i++)
                {
                    data.Seasons[s].Levels[i].Score = 1000;
                    data.Seasons[s].Levels[i].Stars = stars;
                }
                data.Seasons[s].PaywallLevel.Win = s < season;
            }
            data.VisitTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
            data.GiftToken = true;
            return data;
        }

        protected static string Ago(double minutes)
        {
            return DateTime.Now.AddMinutes(-minutes).ToString(UserData.TIME_PATTERN);
        }

        protected void Start(UserData saved)
        {
            PlayerPrefsSaver.WriteUserData(saved);
            Preloader.Build();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 20f), "start-up reaches the menu");
            App = AppController.GetInstance();
            ToMap();
            // The launch offer, shown on the first map opening of a process, is closed.
            OfferWindow offer = Object.FindObjectOfType<OfferWindow>();
            if (offer != null)
            {
                offer.Close();
                StandIn.Step();
            }
        }

        /// <summary>What the menu's Play button does.</summary>
        protected void ToMap()
        {
            App.LoadSceneAsync("map");
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "map", 5f));
            StandIn.Step();
            Map = Object.FindObjectOfType<MapGUIController>();
        }

        protected T Window<T>(WindowType type) where T : BaseWindow
        {
            Assert.True(App.WindowsController.HasActiveWindow(type), type + " is open");
            return Object.FindObjectOfType<T>();
        }

        protected static T Part<T>() where T : Component
        {
            return Object.FindObjectOfType<T>();
        }

        protected PlayButtonController Level(int index)
        {
            return Map.Buttons[index].GetComponent<PlayButtonController>();
        }

        protected static Transform Scrolled()
        {
            return Part<MapScrollController>().MainTransform;
        }

        /// <summary>A touch that drags from one screen height to another, one step a frame.</summary>
        protected static void Drag(float fromY, float toY)
        {
            float step = toY > fromY ? 20f : -20f;
            for (float y = fromY; step > 0 ? y <= toY : y >= toY; y += step)
            {
                Input.SetMouse(new Vector3(360f, y, 0f), true);
                StandIn.Step();
            }
            Input.SetMouse(new Vector3(360f, toY, 0f), false);
            StandIn.Run(2f);
        }

        protected static void NoExceptions()
        {
            Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions));
        }
    }

    /// <summary>The map at arrival, scrolling and the seasons shown.</summary>
    public class MapView : MapTest
    {
        [Fact]
        public void OpensAtThePlayersSeasonWithNumbersStatesStarsAndTheMarker()
        {
            Start(Progress(1, 12, 2));

            Assert.Equal(1, Map.GetCurrentSeason());
            Assert.Equal("21", Level(0).LevelNumberTextMesh.Text);
            Assert.Equal("40", Level(19).LevelNumberTextMesh.Text);
            Assert.Equal("Checkpoint_back_activated", Level(11).MainSprite.SpriteName);
            Assert.Equal("Checkpoint_star", Level(11).Stars[1].SpriteName);
            Assert.Equal("Checkpoint_star_disabled", Level(11).Stars[2].SpriteName);
            Assert.Equal("checkPointCurrent", Level(12).MainSprite.SpriteName);
            Assert.False(Level(13).GetActiveState());
            Assert.Equal("Checkpoint_back_disabled", Level(13).MainSprite.SpriteName);
            Assert.Equal(Map.Buttons[12].transform.position, Map.CharacterIndicator.transform.position);
            // The open level is centred on the 1280-high screen.
            Assert.Equal(640f - Map.Buttons[12].transform.localPosition.y, Scrolled().localPosition.y);
            NoExceptions();
        }

        [Fact]
        public void ScrollingMovesTheMapAndTheMapComesBackWhereItWas()
        {
            Start(Progress(1, 12, 2));
            float start = Scrolled().localPosition.y;

            Drag(600f, 800f);
            float scrolled = Scrolled().localPosition.y;
            Assert.True(scrolled > start + 150f, "dragging up moves the map up");

            Input.PressKey(KeyCode.Escape);
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 5f));
            ToMap();
            Assert.Equal(scrolled, Scrolled().localPosition.y);
            NoExceptions();
        }

        [Fact]
        public void SeasonButtonsShowTheOtherSeasons()
        {
            Start(Progress(1, 12, 2));

            Map.SeasonDecreaseButton.Click();
            Assert.Equal(0, Map.GetCurrentSeason());
            Assert.Equal("1", Level(0).LevelNumberTextMesh.Text);
            Assert.Equal("Checkpoint_back_activated", Level(19).MainSprite.SpriteName);
            Assert.False(Map.CharacterIndicator.gameObject.activeSelf);
            Assert.False(Map.SeasonDecreaseButton.gameObject.activeSelf);

            Map.SeasonIncreaseButton.Click();
            Map.SeasonIncreaseButton.Click();
            Assert.Equal(2, Map.GetCurrentSeason());
            Assert.Equal("41", Level(0).LevelNumberTextMesh.Text);
            Assert.False(Level(0).GetActiveState());
            NoExceptions();
        }

        [Fact]
        public void PullingTheMapPastItsEndsChangesTheSeasonAndPastTheLastComesComingSoon()
        {
            Start(Progress(1, 12, 2));

            Drag(1100f, 200f);
            Assert.Equal(2, Map.GetCurrentSeason());
            Assert.Equal("41", Level(0).LevelNumberTextMesh.Text);
            Assert.Equal(0f, Scrolled().localPosition.y);

            Drag(200f, 600f);
            Assert.Equal(1, Map.GetCurrentSeason());

            Map.SeasonIncreaseButton.Click();
            Map.SeasonIncreaseButton.Click();
            Map.SeasonIncreaseButton.Click();
            Assert.Equal(4, Map.GetCurrentSeason());
            ComingSoonControlls comingSoon = Map.GetComponentsInChildren<ComingSoonControlls>(true)[0];
            Assert.False(comingSoon.gameObject.activeSelf);
            Drag(1200f, 100f);
            Assert.Equal(4, Map.GetCurrentSeason());
            Assert.True(comingSoon.gameObject.activeSelf);

            comingSoon.GetComponentInChildren<tk2dUIItem>().Click();
            Assert.False(comingSoon.gameObject.activeSelf);
            Drag(600f, 800f);
            Assert.True(Scrolled().localPosition.y > -640f, "the map scrolls again");
            NoExceptions();
        }
    }
}
