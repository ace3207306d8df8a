/// <summary>
/// Axis selection: Both is the default 0, X is 1, Y 2.
/// </summary>
public enum TargetUseAxis
{
    Both,
    X,
    Y
}
