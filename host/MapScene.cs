// The "map" scene, made in code because scenes are not written: the objects and the editor-wired
// fields that the scene file would hold. Art, audio and UI parts are blank placeholders.
using System.Collections.Generic;
using UnityEngine;

public static class MapScene
{
    private const int LEVELS = 20;
    private const int BAGS = 3;

    /// <summary>
    /// Makes the map's objects, wired as in the editor: the GUI (panels, buttons, mail button, "coming
    /// soon" panel, tutorial) and the scrolled map (the level buttons from the bottom up, the paywall
    /// gate, the gift bags, the marker, the season-change clouds and their parallax). Every object is built
    /// inactive; the fields left empty get blank placeholders, then the scene switches on.
    /// </summary>
    public static void Build()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        tk2dCamera mainCamera = camera.AddComponent<tk2dCamera>();

        GameObject gui = new GameObject("MapGUI");
        gui.SetActive(false);
        MapGUIController map = gui.AddComponent<MapGUIController>();

        GameObject scroll = new GameObject("MapScroll");
        scroll.SetActive(false);
        MapScrollController scroller = scroll.AddComponent<MapScrollController>();
        map.MapScrollController = scroller;
        scroller.MapGUIController = map;
        scroller.tk2dMainCamera = mainCamera;

        // The map is 1920 units tall; level 1 is at the bottom and the paywall gate at the top.
        Transform content = Preloader.Node(scroll.transform, "Map", 0f, 0f);
        scroller.MainTransform = content;
        map.Background = Child<tk2dSprite>(content, "Background", 0f, 0f);
        scroller.BackgroundTransform = map.Background.transform;
        map.Buttons = new tk2dUIItem[LEVELS];
        for (int i = 0; i < LEVELS; i++)
        {
            PlayButtonController button = Child<PlayButtonController>(content, "Level" + (i + 1), i % 2 == 0 ? -120f : 120f, 100f + i * 85f);
            button.LevelNumber = i;
            button.Stars = new tk2dSprite[3];
            for (int s = 0; s < button.Stars.Length; s++)
            {
                button.Stars[s] = Child<tk2dSprite>(button.transform, "Star" + (s + 1), (s - 1) * 30f, -40f);
            }
            button.gameObject.AddComponent<Collider>();
            map.Buttons[i] = button.gameObject.AddComponent<tk2dUIItem>();
        }
        Preloader.Set(map, "_payWallButton", Child<PlayPaywallButtonController>(content, "PaywallButton", 0f, 1800f));
        map.CharacterIndicator = Child<CharacterIndicator>(content, "CharacterIndicator", 0f, 0f);

        // Bag n opens at 20·n of the season's 60 stars; its tooltip tells the goal.
        map.GiftsBags = new GiftsBagController[BAGS];
        for (int i = 0; i < BAGS; i++)
        {
            GiftsBagController bag = Child<GiftsBagController>(content, "GiftsBag" + (i + 1), 250f, 650f + i * 560f);
            bag.GiftsBagIndex = i + 1;
            bag.ToolTipObject = Preloader.Node(bag.transform, "ToolTip", 0f, 60f).gameObject;
            bag.ToolTipObject.SetActive(false);
            bag.StarsAmountLabel = Child<TextMeshController>(bag.ToolTipObject.transform, "StarsAmountLabel", 0f, 0f);
            bag.StarsAmountLabel.gameObject.AddComponent<GUILocalizedText>().Element = LangElement.GiftsBagToolTipText;
            map.GiftsBags[i] = bag;
        }

        // The clouds at both ends: pulled past their limit, they close over the map while the season
        // changes under them. The switch animator's clips send the change and the reopening.
        Transform clouds = Preloader.Node(content, "Clouds", 0f, 0f);
        scroller.CloudsGroup = clouds;
        MapChangeSeasonsController seasons = scroller.SeasonsController;
        seasons.CloudsTopGroup = Preloader.Node(clouds, "CloudsTop", 0f, 1920f).gameObject;
        seasons.TopSprite = Child<tk2dSprite>(seasons.CloudsTopGroup.transform, "TopClouds", 0f, 0f).gameObject;
        seasons.ArrowTopSprite = Child<tk2dSprite>(seasons.CloudsTopGroup.transform, "ArrowTop", 0f, -100f);
        seasons.ArrowTopAnimator = seasons.ArrowTopSprite.gameObject.AddComponent<Animator>();
        seasons.CloudsBottomGroup = Preloader.Node(clouds, "CloudsBottom", 0f, 0f).gameObject;
        seasons.BottomSprite = Child<tk2dSprite>(seasons.CloudsBottomGroup.transform, "BottomClouds", 0f, 0f).gameObject;
        seasons.ArrowBottomSprite = Child<tk2dSprite>(seasons.CloudsBottomGroup.transform, "ArrowBottom", 0f, 100f);
        seasons.ArrowBottomAnimator = seasons.ArrowBottomSprite.gameObject.AddComponent<Animator>();
        seasons.SwitchCurrentSeasonAnimator = scroll.AddComponent<Animator>();
        seasons.SwitchCurrentSeasonAnimator.AddEvent("OpenNext", 0.5f, "OnChangeSeasonOverlay", 1);
        seasons.SwitchCurrentSeasonAnimator.AddEvent("OpenNext", 1f, "OnChangeSeasonReady", null);
        seasons.SwitchCurrentSeasonAnimator.AddEvent("OpenPrev", 0.5f, "OnChangeSeasonOverlay", 0);
        seasons.SwitchCurrentSeasonAnimator.AddEvent("OpenPrev", 1f, "OnChangeSeasonReady", null);
        scroller.TopCloudsParallax = Parallax(seasons.CloudsTopGroup.transform, content);
        scroller.BottomCloudsParallax = Parallax(seasons.CloudsBottomGroup.transform, content);

        map.SettingsPanel = Child<SettingsPanelController>(gui.transform, "SettingsPanel", 0f, 0f);
        map.SettingsAnimator = map.SettingsPanel.gameObject.AddComponent<Animator>();
        map.SettingsPanel.SettingsAnimator = map.SettingsAnimator;
        LivesPanelController lives = Child<LivesPanelController>(gui.transform, "LivesPanel", 0f, 0f);
        lives.Bubbles = new GameObject[5];
        for (int i = 0; i < lives.Bubbles.Length; i++)
        {
            lives.Bubbles[i] = Preloader.Node(lives.transform, "Bubble" + (i + 1), i * 20f, 0f).gameObject;
        }
        CoinsPanelController coins = Child<CoinsPanelController>(gui.transform, "CoinsPanel", 0f, 0f);
        map.MailButton = Child<MapMailButton>(gui.transform, "MailButton", 0f, 0f);
        map.TutorialController = Child<MapTutorialsController>(gui.transform, "MapTutorials", 0f, 0f);
        map.TutorialController.MapScrollController = scroller;
        ComingSoonControlls comingSoon = Child<ComingSoonControlls>(gui.transform, "ComingSoon", 0f, 0f);
        comingSoon.gameObject.SetActive(false);
        GUILocalizedText message = Child<TextMeshController>(comingSoon.transform, "Message", 0f, 0f).gameObject.AddComponent<GUILocalizedText>();
        message.Element = LangElement.ComingSoonMessage;
        Preloader.Set(comingSoon, "_localizedTexts", new GUILocalizedText[] { message });
        Preloader.Set(map, "_comingSoonControlls", comingSoon);

        List<MonoBehaviour> parts = new List<MonoBehaviour>();
        foreach (GameObject root in new GameObject[] { camera, gui, scroll })
        {
            parts.AddRange(root.GetComponentsInChildren<MonoBehaviour>(true));
        }
        foreach (MonoBehaviour part in parts)
        {
            StandIn.FillPlaceholders(part);
        }
        // The panels' TaskController is the game scene's; on the map it stays empty.
        Object.DestroyImmediate(lives.TaskController.gameObject);
        Object.DestroyImmediate(coins.TaskController.gameObject);

        camera.SetActive(true);
        gui.SetActive(true);
        scroll.SetActive(true);
    }

    /// <summary>
    /// A cloud group's parallax: one cloud layer that drifts with the scrolled map.
    /// </summary>
    private static ParallaxController Parallax(Transform group, Transform map)
    {
        ParallaxController parallax = group.gameObject.AddComponent<ParallaxController>();
        parallax.control = ParallaxControl.ObjectPosition;
        parallax.targetTransfom = map;
        ParallaxObject layer = new ParallaxObject();
        layer.gameObject = Preloader.Node(group, "CloudsLayer", 0f, 0f).gameObject;
        layer.Mode = TargetUseAxis.Both;
        layer.mass = 10f;
        layer.verticalDirection = ParallaxDirection.Top;
        parallax.elements = new ParallaxObject[] { layer };
        return parallax;
    }

    private static T Child<T>(Transform parent, string name, float x, float y) where T : Component
    {
        return Preloader.Node(parent, name, x, y).gameObject.AddComponent<T>();
    }
}
