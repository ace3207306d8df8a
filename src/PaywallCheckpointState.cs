/// <summary>
/// Checkpoint progression values: Closed 0, Opened 1, Passed 2, in declared order.
/// </summary>
public enum PaywallCheckpointState
{
	Closed,
	Opened,
	Passed,
}
