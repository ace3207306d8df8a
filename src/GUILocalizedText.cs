using UnityEngine;

/// <summary>
/// Puts the text of Element in the current language on its object: through the TextMeshController
/// there (wrapped and copied to the effect copies by Commit), or straight into the TextMesh when there
/// is no controller. It writes when it becomes enabled and when the language changes; callers that
/// fill the text as a string.Format template themselves turn it off (enabled = false) first.
/// </summary>
public class GUILocalizedText : MonoBehaviour
{
	public LangElement Element;

	/// <summary>
	/// The last text written here, so a language change does not overwrite a text a caller has put
	/// on the label since.
	/// </summary>
	private string _writtenText;

	/// <summary>
	/// Writing in OnEnable rather than Start: windows fill their formatted labels right after
	/// Instantiate, which a later Start would overwrite.
	/// </summary>
	private void OnEnable()
	{
		LangManager.OnLanguageChanged += LangManager_OnLanguageChanged;
		UpdateText();
	}

	private void OnDisable()
	{
		LangManager.OnLanguageChanged -= LangManager_OnLanguageChanged;
	}

	private void LangManager_OnLanguageChanged()
	{
		if (GetShownText() == _writtenText)
		{
			UpdateText();
		}
	}

	public void UpdateText()
	{
		UpdateText(null);
	}

	/// <summary>
	/// With an argument the text of Element is used as a string.Format template for it; null writes
	/// the text as it is.
	/// </summary>
	public void UpdateText(string argument)
	{
		string text = LangManager.GetText(Element);
		if (argument != null)
		{
			text = string.Format(text, argument);
		}
		_writtenText = text;

		TextMeshController controller = GetComponent<TextMeshController>();
		if (controller != null)
		{
			controller.TryFindTextMesh();
			controller.Text = text;
			controller.Commit();
			return;
		}

		TextMesh mesh = GetComponent<TextMesh>();
		if (mesh != null)
		{
			mesh.text = text;
		}
	}

	private string GetShownText()
	{
		TextMeshController controller = GetComponent<TextMeshController>();
		if (controller != null)
		{
			return controller.Text;
		}

		TextMesh mesh = GetComponent<TextMesh>();
		if (mesh != null)
		{
			return mesh.text;
		}
		return null;
	}
}
