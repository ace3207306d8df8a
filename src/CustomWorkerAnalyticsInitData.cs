/// <summary>
/// Settings bag handed to the analytics worker constructor.
/// </summary>
public class CustomWorkerAnalyticsInitData
{
    public string SingleUrl;
    public string PackageUrl;
    public int MaxPackageSize;

    public int SessionDuration;
}
