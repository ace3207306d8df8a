// The first scene ("preloader"), made in code because scenes are not written: the objects and the
// editor-wired fields that the scene file would hold. Art, audio and UI parts are
// blank placeholders.
using System.Reflection;
using UnityEngine;

public static class Preloader
{
    private static readonly string[] Skus = { "coins1", "coins2", "coins3", "coins4", "action1", "action2", "action3" };

    /// <summary>
    /// Makes the preloader scene's objects, wired as in the editor, and returns the app root.
    /// Every object is built inactive and switched on at the end, as a scene load wakes its objects.
    /// Registers the other scenes' builders, so that each load of a scene makes its objects.
    /// </summary>
    public static GameObject Build()
    {
        StandIn.SceneBuilders["menu"] = MenuScene.Build;
        StandIn.SceneBuilders["map"] = MapScene.Build;
        StandIn.SceneBuilders["game"] = GameScene.Build;
        StandIn.SceneBuilders["seafriends"] = SeaFriendsScene.Build;
        StandIn.SceneBuilders["cheat"] = CheatScene.Build;
        StandIn.SceneBuilders["windows_tester"] = WindowsTesterScene.Build;

        GameObject root = new GameObject("AppController");
        root.SetActive(false);
        AppController app = root.AddComponent<AppController>();

        app.WindowsController = Part<WindowsController>(root, "WindowsController");
        GameObject shadow = new GameObject("Shadow");
        shadow.transform.parent = app.WindowsController.transform;
        shadow.renderer.material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0.7f));
        shadow.SetActive(false);
        app.WindowsController.Shadow = shadow;

        app.SocialWorker = Part<SocialWorker>(root, "SocialWorker");
        app.SocialWorker.ServerWorker = app.SocialWorker.gameObject.AddComponent<ServerWorker>();
        ServerConnector connector = app.SocialWorker.gameObject.AddComponent<ServerConnector>();
        RequestManager manager = app.SocialWorker.gameObject.AddComponent<RequestManager>();
        Set(app.SocialWorker.ServerWorker, "_connector", connector);
        Set(connector, "_manager", manager);
        // The request prefab: a template object that the manager clones for each request.
        RequestObject request = Part<RequestObject>(root, "RequestObject");
        request.disposeRequest = true;
        Set(manager, "RequestPrefab", request.gameObject);

        app.PaymentController = Part<PaymentController>(root, "PaymentController");
        app.AvatarLoader = Part<AvatarLoader>(root, "AvatarLoader");
        app.LoadingIndicator = Part<LoaderController>(root, "LoadingIndicator");
        app.TitleMusic = Part<AudioSource>(root, "TitleMusic");
        app.GameMusic = Part<AudioSource>(root, "GameMusic");
        app.AnalyticsSender = Part<AnalyticsSender>(root, "AnalyticsSender");
        app.AnalyticsSender.AndroidAppId = "com.example.app";
        app.AnalyticsSender.bundle_version = "1.0";
        app.AnalyticsSender.Sandbox = true;
        app.AnalyticsSender.AdjustAndroidToken = "YOUR_ADJUST_ANDROID_TOKEN";
        app.AnalyticsSender.AdjsutIosToken = "YOUR_ADJUST_IOS_TOKEN";
        app.ActionsController = Part<OffersController>(root, "ActionsController");
        app.RemoteLevelLoader = Part<RemoteLevelLoader>(root, "RemoteLevelLoader");
        Part<NotificationSender>(root, "NotificationSender");

        ShopController shop = Part<ShopController>(root, "ShopController");
        ShopItem[] items = new ShopItem[Skus.Length];
        for (int i = 0; i < Skus.Length; i++)
        {
            items[i] = new ShopItem();
            items[i].Type = (ShopTypes)i;
            items[i].Name = Skus[i];
        }
        Set(shop, "Items", items);

        GameObject crossPromo = new GameObject("CrossPromoLoader");
        crossPromo.AddComponent<CrossPromo>();

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();

        GameObject preloader = new GameObject("Preloader");
        PreloaderController controller = preloader.AddComponent<PreloaderController>();
        StandIn.FillPlaceholders(controller);

        root.SetActive(true);
        return root;
    }

    internal static T Part<T>(GameObject root, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = root.transform;
        T part = go.AddComponent<T>();
        StandIn.FillPlaceholders(part);
        return part;
    }

    /// <summary>
    /// An empty child object at a local position in the parent.
    /// </summary>
    internal static Transform Node(Transform parent, string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go.transform;
    }

    internal static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
