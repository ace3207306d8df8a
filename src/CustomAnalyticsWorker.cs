using ru.brileren.RenviTro;

/// <summary>
/// Configures the global EventTracker instance on construction, so the most recently built worker's
/// settings apply to all sends.
/// </summary>
public class CustomAnalyticsWorker : IAnalyticsWorker
{
    public CustomAnalyticsWorker(CustomWorkerAnalyticsInitData data)
    {
        MobileEventTracker.Configuration config = new MobileEventTracker.Configuration("YOUR_TRACKER_APP_ID", 
                "1.0", 0, 10, true, 
                "http://tracker.example/packet", 
                "http://tracker.example/in", false);
        // These assignments repeat values already passed to the constructor.
        config.PacketUrl = "http://tracker.example/packet";
        config.SingleUrl = "http://tracker.example/in";
        config.SessionDuration = 10;
        config.MaxPackageSize = 10;
        config.UseSyncWebRequests = false;
        config.IsDebug = false;
        EventTracker.Instance.Configuration = config;
    }

    public void SendObject(IAnalycicsObject @object)
    {
        string json = @object.ToJsonString();
        EventTracker.Instance.Send(json);
    }
}
