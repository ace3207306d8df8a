/// <summary>
/// Settings bag handed to the analytics worker constructor; each setting starts at the tracker's
/// default.
/// </summary>
public class CustomWorkerAnalyticsInitData
{
    public string SingleUrl = "http://tracker.example/in";
    public string PackageUrl = "http://tracker.example/packet";
    public int MaxPackageSize = 10;

    public int SessionDuration = 10;
}
