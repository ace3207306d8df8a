/*
 * Wraps a TextMesh with word wrapping by measured width, width-based truncation with an ellipsis,
 * and outline or shadow effects built from child copies of this object. Commit formats Text and
 * writes it to the mesh and every copy. RefreshEffect rebuilds the copies, and the other Refresh
 * methods sync their font settings, color or offsets. Measuring writes to the mesh itself, so the
 * shown text changes until Commit or a restore runs.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class TextMeshController : MonoBehaviour 
{
	public TextMesh TextMesh;
	public bool WordWrapEnabled;
	public int WordWrapPixelWidth;
	public string Text;

	public TextMeshEffect Effect;
	public TextMesh[] EffectsCopies;

	public Vector3 ShadowOffset;
	public float OutlineWidth;
	public Color EffectColor;

	private void Start()
	{
		TextMesh = GetComponent<TextMesh>(); 
	}

	public void TryFindTextMesh()
	{
		if (TextMesh == null) TextMesh = GetComponent<TextMesh>();
		// An empty array lets Commit and the Refresh loops run before any effect is built.
		if (EffectsCopies == null) EffectsCopies = new TextMesh[0];
	}

	private void Update() 
	{
	}

	private float WidthText(string text)
	{
		if (TextMesh == null) return 0;
		TextMesh.text = text; 
		// Width is the rendered bounds along x, which callers compare with WordWrapPixelWidth and
		// maxTextLength.
		return TextMesh.renderer.bounds.size.x;
	}

	public float WidthTextWithoutChange(string text)
	{
		if (TextMesh == null) return 0;
		string save = TextMesh.text;
		TextMesh.text = text; 

		float res = TextMesh.renderer.bounds.size.x;
		TextMesh.text = save;

		return res;
	}

	public string FormatText(string inputText)
	{
		if (!WordWrapEnabled)
		{
			return inputText;
		}

		if (WordWrapPixelWidth <= 0)
		{
			return inputText;
		}

		// Escaped \n sequences become real line breaks; the split is on spaces only, so a break
		// stays attached to the words around it.
		inputText = inputText.Replace("\\n", "\n");

		string[] words = inputText.Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);

		string line = string.Empty;
		string result = string.Empty;
		for (int i = 0; i < words.Length; i++)
		{
			string testLine = line + words[i];
			// With width 100, if "aa bb" measures 60 and "aa bb cc" 110, the line "aa bb" is ended
			// and "cc" starts the next, giving "aa bb\ncc".
			if (WordWrapPixelWidth <= WidthText(testLine))
			{
				// When the first word alone is too wide, line is still empty here and no line is ended.
				if (line.Length > 0)
				{
					result = result + line.Trim() + "\n";
				}
				line = words[i] + " ";
			}
			else
			{
				line = line + words[i] + " ";
			}
		}
		// The last line is added without a trailing newline; input made only of spaces gives an
		// empty string.
		line = line.Trim().TrimEnd('\n');
		if (line.Length > 0)
		{
			result += line;
		}

		return result;
	}

	public void Commit()
	{
		string formattedText = FormatText(Text);

		if (TextMesh.text != formattedText) TextMesh.text = formattedText;

		foreach(TextMesh effect in EffectsCopies) 
		{
			effect.text = formattedText;
		}
	}

	public void RefreshEffect()
	{
		// Old copies are destroyed first, so repeated calls or a change of effect leave no extra
		// children.
		ClearEffect();

		switch(Effect)
		{
		case TextMeshEffect.None:
			break;
		case TextMeshEffect.Outline:
			CreateOutline();
			break;
		case TextMeshEffect.Shadow:
			CreateShadow();
			break;
		}
	}

	private void CreateShadow()
	{
		EffectsCopies = new TextMesh[1];
		// The copy clones this whole object, so its own TextMeshController and any
		// GUILocalizedText are removed at once before it is parented.
		GameObject copy = ((GameObject)Instantiate(gameObject));
		EffectsCopies[0] = copy.GetComponent<TextMesh>();

		TextMeshController copyController = EffectsCopies[0].GetComponent<TextMeshController>();
		GUILocalizedText textLocalController = EffectsCopies[0].GetComponent<GUILocalizedText>();
		if (textLocalController != null)
		{
			DestroyImmediate(textLocalController);
		}
		DestroyImmediate(copyController);
		
		EffectsCopies[0].transform.parent = this.transform;
		EffectsCopies[0].transform.localPosition = ShadowOffset;
		EffectsCopies[0].color = EffectColor;
	}

	private void CreateOutline()
	{
		EffectsCopies = new TextMesh[8];

		// Every clone is made before any is parented, so no clone picks up earlier copies as
		// children.
		for(int index = 0; index != EffectsCopies.Length; index++)
		{
			GameObject copy = ((GameObject)Instantiate(gameObject));
			EffectsCopies[index] = copy.GetComponent<TextMesh>();

			TextMeshController copyController = EffectsCopies[index].GetComponent<TextMeshController>();

			GUILocalizedText textLocalController = EffectsCopies[index].GetComponent<GUILocalizedText>();
			if (textLocalController != null)
			{
				DestroyImmediate(textLocalController);
			}
			DestroyImmediate(copyController);
		}

		for(int index = 0; index != EffectsCopies.Length; index++)
		{
			EffectsCopies[index].transform.parent = this.transform;
			EffectsCopies[index].transform.localPosition = GetOutlineLocalPostionByIndex(index);
			EffectsCopies[index].color = EffectColor;
		}
	}

	private Vector3 GetOutlineLocalPostionByIndex(int index)
	{
		// Copies 0 to 3 sit OutlineWidth away on the axes and 4 to 7 half that on the diagonals;
		// OutlineWidth 2 gives (±2, 0), (0, ±2) and (±1, ±1), all at the shadow offset's depth.
		float halfWidth = OutlineWidth / 2;

		switch(index)
		{
		case 0: 
			return new Vector3(OutlineWidth, 0, ShadowOffset.z);
		case 1: 
			return new Vector3(-OutlineWidth, 0, ShadowOffset.z);
		case 2: 
			return new Vector3(0, OutlineWidth, ShadowOffset.z);
		case 3: 
			return new Vector3(0, -OutlineWidth, ShadowOffset.z);

		case 4: 
			return new Vector3(halfWidth, halfWidth, ShadowOffset.z);
		case 5: 
			return new Vector3(-halfWidth, halfWidth, ShadowOffset.z);
		case 6: 
			return new Vector3(halfWidth, -halfWidth, ShadowOffset.z);
		case 7: 
			return new Vector3(-halfWidth, -halfWidth, ShadowOffset.z);
		}

		return Vector3.zero;
	}

	public void RefreshEffectMesh()
	{
		foreach(TextMesh effect in EffectsCopies)
		{
			if (effect!= null)
			{
				effect.alignment = this.TextMesh.alignment;
				effect.characterSize = this.TextMesh.characterSize;
				effect.font = this.TextMesh.font;
				effect.lineSpacing = this.TextMesh.lineSpacing;
				effect.anchor = this.TextMesh.anchor;

			}
		}
	}

	public void RefreshEffectColor()
	{
		foreach(TextMesh effect in EffectsCopies)
		{
			if (effect!= null)
			{
				effect.color = EffectColor;
			}
		}
	}

	public void RefreshShadowPostion()
	{
		// Needs a shadow copy in slot 0, so RefreshEffect with Shadow must have run first.
		EffectsCopies[0].transform.localPosition = ShadowOffset;
	}

	public void RefreshOutlinePosition()
	{
		for(int index = 0; index != EffectsCopies.Length; index++)
		{
			EffectsCopies[index].transform.localPosition = GetOutlineLocalPostionByIndex(index);
		}
	}

	private void ClearEffect()
	{
		foreach(TextMesh effect in EffectsCopies)
		{
			if (effect!= null)
			{
				DestroyImmediate(effect.gameObject);
			}
		}

		EffectsCopies = new TextMesh[0];
	}

	/// <summary>
	/// Cuts the text to maxChars first, then drops two characters at a time until the text plus
	/// "..." fits within maxTextLength or fewer than two characters are left. The ellipsis is added
	/// only when something was cut.
	/// </summary>
	public string GetClampedText(string displayedName, int maxChars, float maxTextLength)
	{
		bool isChanged = false;
		
		if (WidthText(displayedName) > maxTextLength)
		{
			if (displayedName.Length > maxChars)
			{
				displayedName = displayedName.Substring(0, maxChars);
				isChanged = true;
			}
			
			// "abcdefgh" with maxChars 6 becomes "abcdef", then "abcd" and so on until the text
			// with "..." fits; text that is too wide but within maxChars is still cut here.
			while (displayedName.Length >= 2 && WidthText(displayedName + "...") > maxTextLength)
			{
				displayedName = displayedName.Substring(0, displayedName.Length - 2);
				isChanged = true;
			}
		}
		
		if(isChanged) return displayedName + "...";
		return displayedName;
	}

	public void ChangeTextClamped(string text, int maxChars, float maxTextLength)
	{
		// Clamping measures through WidthText, so the mesh shows test strings until Commit writes
		// the result.
		Text = GetClampedText(text, maxChars, maxTextLength);
		Commit();
	}
}
