/*
 * Shows a localized message about the ad reward and offers a button that plays an ad. Whichever
 * button closes the window, the stored callback runs first and then the base window close.
 */
using System;
using UnityEngine;

public class AdWindow : BaseWindow 
{
    [SerializeField]
    private tk2dUIItem _actionButton;

    [SerializeField]
    private TextMeshController _messageTextMesh;

    private Action _callback;
   
    private void Start()
    {
        // The template takes one argument, which is filled with Constants.AD_REWARD.
        string textTemplate = LangManager.GetText(LangElement.AdWindowMessage);
        string targetText = string.Format(textTemplate, Constants.AD_REWARD);
        Debug.Log(targetText);
        _messageTextMesh.Text = targetText;
        _messageTextMesh.Commit();
    }

    public void Init(Action callback)
    {
        _callback = callback;
    }

    protected override void OnEnable()
	{
		base.OnEnable();
	    _actionButton.OnClickUIItem += OnActionButtonPressed;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
        _actionButton.OnClickUIItem -= OnActionButtonPressed;
    }
	
	/// <summary>
	/// Both buttons go through here, so the callback fires whether the window was dismissed or an
	/// ad was requested.
	/// </summary>
	private void CloseWindow()
    {
        if (_callback != null)
        {
            _callback.Invoke();
        }
        OnWindowClose();
    }

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        CloseWindow();
    }

    private void OnActionButtonPressed(tk2dUIItem obj)
    {
        AdHelper.ShowAd();
        CloseWindow();
    }
}
