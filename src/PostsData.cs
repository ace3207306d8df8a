/*
 * Reads a single integer, get_life, from a JSON object.
 */
using JsonObject;

public class PostsData
{
	private const string GET_LIFE = "get_life";
	public int get_life;

	public PostsData()
	{
	}

	public void ReadFromJson(JSON jsonObject)
	{
		get_life = jsonObject.ToInt(GET_LIFE);
	}
}
