/*
 * Shows a countdown window for a locked season that lets the player pay to open it or ask friends
 * for help. Init stores the season and a bool callback. Start then checks the paywall attempt,
 * draws the timer and starts a coroutine that advances it once per second. Every exit goes through
 * CloseWindow, which invokes the callback before closing: true only after a purchase, false
 * otherwise.
 */
using System.Collections;
using UnityEngine;

public class ClosedSeasonWindow : BaseWindow
{
    [SerializeField]
    private tk2dUIItem _purchaseButton;
    [SerializeField]
    private tk2dUIItem _askButton;
    [SerializeField]
    private TextMeshController _timerTextMesh;
    [SerializeField]
    private TextMeshController _coinsPriceMesh;
    /// <summary>
    /// Start reads this through CheckTimer, so Init has to run before Start for the right season to
    /// be checked.
    /// </summary>
    private int _season;
    private System.Action<bool> _callback;
    /// <summary>
    /// Elapsed seconds, filled by reference from UserDataHolder and then increased by one each
    /// second in CountTimer.
    /// </summary>
    private int _timer;
    public void Init(int season, System.Action<bool> callback)
    {
        _season = season;
        _callback = callback;
    }
    private void Start()
    {
        CheckTimer();
        RefreshTimerText();
        StartCoroutine(CountTimer());
    }
    
    private void CheckTimer()
    {
        if (UserDataHolder.IsPaywallAttemptAvaliable(_season, ref _timer))
        {
            CloseWindow(false);
        }
    }
    
    private void RefreshTimerText()
    {
        // The remaining time is one day minus the elapsed time. For _timer 3600 it is 82800 s,
        // shown as 23:00:00. Hours leaves out the Days part, so 86400 s remaining reads 00:00:00.
        int time = 86400 - _timer;
        System.TimeSpan _timerTime = new System.TimeSpan(0, 0, time);
        _timerTextMesh.Text = string.Format("{0}:{1}:{2}", _timerTime.Hours.ToString("D2"),
            _timerTime.Minutes.ToString("D2"), _timerTime.Seconds.ToString("D2"));
        _timerTextMesh.Commit();
    }
    
    private IEnumerator CountTimer()
    {
        // Runs until the coroutine is stopped together with this component or its GameObject.
        while (true)
        {
            yield return new WaitForSeconds(1);
            _timer++;
            RefreshTimerText();
        }
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        _purchaseButton.OnClickUIItem += OnPurchaseButtonPressed;
        _askButton.OnClickUIItem += OnAskButtonPressed;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        _purchaseButton.OnClickUIItem -= OnPurchaseButtonPressed;
        _askButton.OnClickUIItem -= OnAskButtonPressed;
    }
    private void OnPurchaseButtonPressed(tk2dUIItem obj)
    {
        UserDataHolder.OpenSeason(_season, false);
        CloseWindow(true);
    }
    private void OnAskButtonPressed(tk2dUIItem obj)
    {
        SocialWorker workerTemp = AppController.GetInstance().SocialWorker;
        if (workerTemp.WasLoginedBefore())
        {
            SelectFriendsWindow window = _windowsController.ShowWindow(WindowType.InviteFriends) as SelectFriendsWindow;
            window.Init(SelectFriendsWindowType.RequestFood, false);
            CloseWindow(false);
        }
        else
        {
            // When the player is not logged in, only a login is started and the window stays open.
            workerTemp.LoginAnyPlace();
        }
    }
    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        CloseWindow(false);
    }
    private void CloseWindow(bool result)
    {
        if (_callback != null)
        {
            _callback(result);
        }
        OnWindowClose();
    }
}
