/// <summary>
/// Something an analytics worker can send as JSON.
/// </summary>
public interface IAnalycicsObject
{
	string ToJsonString();
}
