/*
 * Adapts analytics objects to the EventTracker singleton by serialising each one with ToJsonString
 * and sending the text. Constructing a worker installs a new tracker configuration built from the
 * init data, so construction must come before any SendObject call.
 */
using ru.brileren.RenviTro;

public class CustomAnalyticsWorker : IAnalyticsWorker
{
    public CustomAnalyticsWorker(CustomWorkerAnalyticsInitData data)
    {
        MobileEventTracker.Configuration config = new MobileEventTracker.Configuration("YOUR_TRACKER_APP_ID", 
                "1.0", data.SessionDuration, data.MaxPackageSize, true, 
                data.PackageUrl, 
                data.SingleUrl, false);
        // The constructor arguments are applied again through properties, and the configuration
        // installed below carries these property values, with synchronous requests and debug
        // turned off.
        config.PacketUrl = data.PackageUrl;
        config.SingleUrl = data.SingleUrl;
        config.SessionDuration = data.SessionDuration;
        config.MaxPackageSize = data.MaxPackageSize;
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
