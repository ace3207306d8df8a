using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of the game by LangElement and the current language. The table is the "lang" text asset in
/// Resources, tab-separated: the first line is "key" followed by the language of each column (RU, EN),
/// every other line is a LangElement name followed by its texts in those columns. Placeholders such as
/// {0} and a literal backslash-n are kept as written; callers format them.
/// </summary>
public static class LangManager
{
	private const string DATA_PATH = "lang";

	/// <summary>
	/// Used for a language the table has no column for, including 0 ("no language").
	/// </summary>
	private const LangType DEFAULT_LANGUAGE = LangType.EN;

	private static Dictionary<LangType, Dictionary<LangElement, string>> _texts;

	private static LangType _currentLanguage;

	/// <summary>
	/// Raised by ChangeLanguage after the switch, and by FireLangChangedEvent.
	/// </summary>
	public static event Action OnLanguageChanged;

	/// <summary>
	/// 0 until the first ChangeLanguage; after it, always a language the table has texts for.
	/// </summary>
	public static LangType CurrentLanguage
	{
		get { return _currentLanguage; }
	}

	/// <summary>
	/// Reads the table. An element name the enum does not know throws in Enum.Parse.
	/// </summary>
	public static void LoadData()
	{
		_texts = new Dictionary<LangType, Dictionary<LangElement, string>>();

		TextAsset asset = Resources.Load(DATA_PATH) as TextAsset;
		string[] lines = asset.text.Split('\n');

		string[] header = lines[0].TrimEnd('\r').Split('\t');
		LangType[] columns = new LangType[header.Length];
		for (int i = 1; i < header.Length; i++)
		{
			columns[i] = (LangType)Enum.Parse(typeof(LangType), header[i]);
			_texts[columns[i]] = new Dictionary<LangElement, string>();
		}

		for (int i = 1; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			if (line.Length == 0)
			{
				continue;
			}

			string[] cells = line.Split('\t');
			LangElement element = (LangElement)Enum.Parse(typeof(LangElement), cells[0]);
			for (int j = 1; j < cells.Length && j < columns.Length; j++)
			{
				_texts[columns[j]][element] = cells[j];
			}
		}
	}

	/// <summary>
	/// A language with no texts in the table becomes EN, so callers read the result back from
	/// CurrentLanguage. Listeners are told every time.
	/// </summary>
	public static void ChangeLanguage(LangType lang)
	{
		if (_texts == null)
		{
			LoadData();
		}

		if (_texts.ContainsKey(lang))
		{
			_currentLanguage = lang;
		}
		else
		{
			_currentLanguage = DEFAULT_LANGUAGE;
		}

		FireLangChangedEvent();
	}

	public static void FireLangChangedEvent()
	{
		if (OnLanguageChanged != null)
		{
			OnLanguageChanged();
		}
	}

	public static LangType GetCurrentLanguage()
	{
		return _currentLanguage;
	}

	/// <summary>
	/// Two-letter code for the cross-promo request: "ru", "en", ...; 0 gives "en".
	/// </summary>
	public static string GetCurrentLanguageISO()
	{
		switch (_currentLanguage)
		{
		case LangType.KR:
			return "ko";
		case LangType.JP:
			return "ja";
		case LangType.CN:
			return "zh";
		case 0:
			return "en";
		default:
			return _currentLanguage.ToString().ToLowerInvariant();
		}
	}

	/// <summary>
	/// The table is loaded on first use, since a scene's Start may ask before AppController.Start has
	/// loaded it. Before any ChangeLanguage, and for an element the current language lacks, the EN text
	/// is given; an element with no EN text either gives its own name.
	/// </summary>
	public static string GetText(LangElement element)
	{
		if (_texts == null)
		{
			LoadData();
		}

		string text;
		Dictionary<LangElement, string> texts;
		if (_texts.TryGetValue(_currentLanguage, out texts) && texts.TryGetValue(element, out text))
		{
			return text;
		}
		if (_texts[DEFAULT_LANGUAGE].TryGetValue(element, out text))
		{
			return text;
		}
		return element.ToString();
	}
}
