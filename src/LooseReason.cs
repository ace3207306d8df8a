/// <summary>
/// Two losing causes: Time is 0 and Steps is 1.
/// </summary>
public enum LooseReason
{
    Time,
    Steps
}
