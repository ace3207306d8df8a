using JsonObject;

/// <summary>
/// Settings kept apart from the progress: sound, music and language. A fresh player gets sound
/// and music on and English.
/// </summary>
public class UserOptions
{
	public bool Sound;
	public bool Music;
	public LangType Language;

	private const string SOUND_KEY = "sound";
	private const string MUSIC_KEY = "music";
	private const string LANGUAGE_KEY = "language";

	public UserOptions()
	{
		Sound = true;
		Music = true;
		Language = LangType.EN;
	}

	/// <summary>
	/// Stores the language as its integer value, so reordering LangType would change what saved
	/// options mean.
	/// </summary>
	public void ReadFromJson(JSON jsonObject)
	{
		Sound = jsonObject.ToBoolean(SOUND_KEY);
		Music = jsonObject.ToBoolean(MUSIC_KEY);
		Language = (LangType)jsonObject.ToInt(LANGUAGE_KEY);
	}

	public string ToJsonString()
	{
		JSON result = new JSON();
		result.fields.Add(SOUND_KEY, Sound);
		result.fields.Add(MUSIC_KEY, Music);
		result.fields.Add(LANGUAGE_KEY, (int)Language);

		return result.serialized;
	}
}
