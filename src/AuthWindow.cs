/*
 * Asks the player to log in with Facebook and reports the choice through a callback. Init picks
 * the message by whether the social worker has ever logged in. Pressing Facebook fires the
 * callback and locks the close button. A finished login or invite from the social worker then
 * closes the window without another callback. Closing with the close button reports
 * SocialNetworkType.None.
 */
using UnityEngine;
using System;

public class AuthWindow : BaseWindow 
{
    public tk2dUIItem FacebookButton;

    private Action<SocialNetworkType> _callback;

    [SerializeField]
    private TextMeshController _messageText;

    private SocialWorker _socialWorker;

    [SerializeField] private BaseAsyncIndication _indication;

    private bool _canExit = true;

    public void Init(Action<SocialNetworkType> callback)
    {
        // Init and OnEnable both look the worker up, so it is found whichever of the two runs
        // first.
        FindSocialWorker();
        if (_socialWorker.NeverLoginedBefore())
        {
            string text = LangManager.GetText(LangElement.AuthWindowMessage2);
            // First-time players see the text with Constants.AUTH_REWARD formatted into it.
            _messageText.Text = String.Format(text, Constants.AUTH_REWARD);
        }
        else
        {
            _messageText.Text = LangManager.GetText(LangElement.AuthWindowMessage1);
        }
       
        _messageText.Commit();
        _callback = callback;
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    protected override void OnEnable()
    {
        FindSocialWorker();
        // Shown again after a window above it closed: a login that reported while it was hidden
        // never reached it, so closing is allowed again.
        _canExit = true;
        base.OnEnable();
        FacebookButton.OnClickUIItem += OnFacebookButtonPressed;
        _socialWorker.OnLoginFinished += OnLoginFinished;
        _socialWorker.OnInviteWindowFinished += OnInviteWindowFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        FacebookButton.OnClickUIItem -= OnFacebookButtonPressed;
        _socialWorker.OnLoginFinished -= OnLoginFinished;
        _socialWorker.OnInviteWindowFinished -= OnInviteWindowFinished;
    }

    private void OnInviteWindowFinished(bool success)
    {
        Debug.Log("AuthWindow.OnInviteFinished");
        OnWindowClose();
    }


    private void OnLoginFinished(LoginResponse loginResponse)
    {
        Debug.Log("AuthWindow.OnLoginFinished");
        // Closes without firing the callback, since the Facebook press already reported the
        // choice.
        OnWindowClose();
    }

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        // While a Facebook login is pending, the close button is ignored. base.OnCloseButtonClick
        // runs OnWindowClose, and the None callback fires after that.
        if (_canExit)
        {
            base.OnCloseButtonClick(obj);

            FireCallback(SocialNetworkType.None);
        }
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        OnWindowClose();
    }

  
    /// <summary>
    /// Locks closing until the social worker reports back or the window is shown again, and shows
    /// the wait indicator.
    /// </summary>
    void OnFacebookButtonPressed(tk2dUIItem obj)
    {
        FireCallback(SocialNetworkType.Facebook);
        _indication.ReportOperationStart();
        _canExit = false;
    }

    private void FireCallback(SocialNetworkType type)
    {
        if (_callback != null)
        {
            _callback(type);
        }
    }
}
