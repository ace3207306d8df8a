/// <summary>
/// Sends analytics objects to one service.
/// </summary>
public interface IAnalyticsWorker
{
	void SendObject(IAnalycicsObject @object);
}
