/*
 * Offers two language buttons. A click closes the window, switches LangManager to LangType.RU or
 * LangType.EN, and saves the resulting language into the user options.
 */
using UnityEngine;

public class LangWindow : BaseWindow
{

	public tk2dUIItem RuButton;
	public tk2dUIItem EnButton;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if(RuButton != null)
		{
			RuButton.OnClickUIItem += RuButton_OnClickUIItem;
		}
		
		if(EnButton != null)
		{
			EnButton.OnClickUIItem += EnButton_OnClickUIItem;
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		if(RuButton != null)
		{
			RuButton.OnClickUIItem -= RuButton_OnClickUIItem;
		}
		
		if(EnButton != null)
		{
			EnButton.OnClickUIItem -= EnButton_OnClickUIItem;
		}
	}
	
	private void RuButton_OnClickUIItem (tk2dUIItem obj)
	{

		OnWindowClose();

		SetLanguage(LangType.RU);
	}
	
	private void EnButton_OnClickUIItem (tk2dUIItem obj)
	{
		OnWindowClose();

		SetLanguage(LangType.EN);
	}
	
	private void SetLanguage(LangType lang)
	{
		LangManager.ChangeLanguage(lang);
	
		// The saved value is read back from LangManager after the change rather than taken from
		// the argument.
		UserDataHolder.Options.Language = LangManager.CurrentLanguage;
		UserDataHolder.SaveOptions();
	}
}
