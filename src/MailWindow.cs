/*
 * Mailbox window that lists pending social messages as stacked panels, one per message type and
 * direction, and lets the player scroll and accept them. Init reads the request and response
 * tables from the shared social worker and builds panels under a spawn point whose local position
 * is the scroll offset; the up and down buttons move a target position and Update slides toward
 * it. A panel press sends an accept through the social worker, or a timed fake in test mode, and
 * the worker's acceptance event routes the result back to matching panels. A panel whose success
 * animation ends is removed, and closing reports through the callback whether a paywall message
 * was accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MailWindow : BaseWindow
{

    /// <summary>
    /// Panels in display order; index i sits at -_panelsDelta.y * i under the spawn point, so
    /// removing one requires RecalculatePositions.
    /// </summary>
    private List<MailWindowPanel> _panels;
    private SocialWorker _socialWorker;
    /// <summary>
    /// Receives the paywall flag when the window closes.
    /// </summary>
    private Action<bool> _callback;	

    public BaseAsyncIndication Indication;

    [SerializeField]
    private Transform _spawnPoint;

    [SerializeField]
    private GameObject _panelPrefab;

    [SerializeField]
    private tk2dUIItem _upButton;

    [SerializeField]
    private tk2dUIItem _downButton;

    /// <summary>
    /// One panel step: its y spaces the panels and is also the distance one scroll click moves the
    /// spawn point.
    /// </summary>
    [SerializeField]
    private Vector3 _panelsDelta;

    /// <summary>
    /// Units per second that Update moves the spawn point toward the scroll target.
    /// </summary>
    [SerializeField]
    private float _scrollSpeed = 1000f;

    /// <summary>
    /// How many panels fit on screen; RefreshLayout and the down button use it to find the lowest
    /// scroll offset.
    /// </summary>
    [SerializeField]
    private float maxItemsInFrame = 4f;

    [SerializeField]
    private GUILocalizedText _noMessagesText;

    [SerializeField]
    private GameObject _layout;

    /// <summary>
    /// True while Update is sliding the spawn point; scroll clicks are ignored until it reaches the
    /// target.
    /// </summary>
    private bool _isAnimationEnabled;
    private Vector3 _targetPosition;
    /// <summary>
    /// Spawn point position at Init, the top of the scroll range.
    /// </summary>
    private Vector3 _defaultPosition;
    private bool _test = false;
    /// <summary>
    /// Set by any paywall acceptance reply and handed to the callback on close.
    /// </summary>
    private bool _isPaywallUnlocked = false;

    /// <summary>
    /// Builds the panel list from scratch and resets both scroll positions to the spawn point's
    /// current spot. OnEnable can run before this, which is why it checks the list for null.
    /// </summary>
    public void Init(Action<bool> callback, bool test = false)
    {
        _test = test;
        _callback = callback;
        RefreshMessages();
        FindSocialWorker();
        _panels = new List<MailWindowPanel>();
        _defaultPosition = _spawnPoint.localPosition;
        _targetPosition = _spawnPoint.localPosition;
        // Test mode fills the list with five fixed panels that share one empty id list, covering
        // requests and responses of several types.
        if (test)
        {
            List<string> list = new List<string>();
            AddPanel(PostMessageType.Lives, false, list);
            AddPanel(PostMessageType.Lives, true, list);
            AddPanel(PostMessageType.Paywall, false, list);
            AddPanel(PostMessageType.Paywall, true, list);
            AddPanel(PostMessageType.NewFriend, false, list);
        } else {
            // Requests are added before responses, so they appear on top; types with no pending
            // ids get no panel.
            foreach (var kv in _socialWorker.Reqeusts)
            {
                if (kv.Value.Count > 0)
                {
                    AddPanel(kv.Key, true, kv.Value);
                }
            }
            foreach (var kv in _socialWorker.Responses)
            {
                if (kv.Value.Count > 0)
                {
                    AddPanel(kv.Key, false, kv.Value);
                }
            }
        }
        RefreshLayout();
    }

    private void AddPanel(PostMessageType type, bool request, List<string> friends)
    {
        GameObject panelObject = (GameObject)Instantiate(_panelPrefab);
        Transform trans = panelObject.GetComponent<Transform>();
        trans.parent = _spawnPoint;
        // The new panel goes below the existing ones: with a delta y of 100 and two panels already
        // present, it lands at y -200.
        trans.localPosition = new Vector3(0, -_panelsDelta.y * _panels.Count, -1f);
        MailWindowPanel panel = panelObject.GetComponent<MailWindowPanel>();
        panel.Init(type, request, friends);

        _panels.Add(panel);

        // These subscriptions are undone when the panel finishes successfully, and OnDisable and
        // OnEnable toggle them for every listed panel.
        panel.OnButtonPressed += OnPanelButtonPressed;
        panel.OnAnimationFinished += OnPanelAnimationEnds;
    }

    private void RecalculatePositions()
    {
        for (int i = 0; i < _panels.Count; i++)
        {
            _panels[i].transform.localPosition = new Vector3(0f, -_panelsDelta.y * i, -1f);
        }
    }

    /// <summary>
    /// Shows the list or the no-messages text and sets button visibility from the spawn point's
    /// current y, so it runs after every finished scroll and every removal.
    /// </summary>
    private void RefreshLayout()
    {
        if (_panels.Count > 0)
        {
            _layout.SetActive(true);
            _noMessagesText.gameObject.SetActive(false);
            // Up is offered only once the list has been scrolled away from its starting offset.
            if (_spawnPoint.localPosition.y <= _defaultPosition.y)
            {
                _upButton.gameObject.SetActive(false);
            }
            else
            {
                _upButton.gameObject.SetActive(true);
            }
            // Lowest scroll offset: with 6 panels, four per frame and delta y 100, it is default y
            // + 200, two clicks down.
            Vector3 verticalPosition = _defaultPosition + (_panels.Count - maxItemsInFrame) * _panelsDelta;
            // With four or fewer panels everything fits, so down stays hidden.
            int realListLength = _panels.Count - 4;
            if (realListLength > 0)
            {
                if (_spawnPoint.localPosition.y >= verticalPosition.y)
                {
                    _downButton.gameObject.SetActive(false);
                }
                else
                {
                    _downButton.gameObject.SetActive(true);
                }
            }
            else
            {
                _downButton.gameObject.SetActive(false);
            }
        } else {
            _layout.SetActive(false);
            _noMessagesText.gameObject.SetActive(true);
            _noMessagesText.UpdateText(null);
        }
    }

    /// <summary>
    /// MoveTowards lands exactly on the target, so the zero-distance test ends the slide and the
    /// layout refresh shows the buttons for the new offset.
    /// </summary>
    void Update()
    {
        if (_isAnimationEnabled)
        {
            if ((_spawnPoint.localPosition - _targetPosition).magnitude > 0f)
            {
                _spawnPoint.localPosition = Vector3.MoveTowards(_spawnPoint.localPosition, _targetPosition, Time.deltaTime * _scrollSpeed);
            }
            else
            {
                _isAnimationEnabled = false;
                RefreshLayout();
            }
        }
    }

    void GeneratePanels()
    {

    }

    /// <summary>
    /// Mirrors OnEnable so the window holds no handlers on the social worker, buttons or panels
    /// while disabled.
    /// </summary>
    protected override void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        _socialWorker.OnConsumeMessagePackFinished -= OnConsumeMessagePackFinished;
        _socialWorker.OnServerSyncFinished -= OnServerSyncFinished;

        _upButton.OnClickUIItem -= UpButton_OnClickUIItem;
        _downButton.OnClickUIItem -= DownButton_OnClickUIItem;

        if (_panels != null)
        {
            foreach (var panel in _panels)
            {
                panel.OnButtonPressed -= OnPanelButtonPressed;
                panel.OnAnimationFinished -= OnPanelAnimationEnds;
            }
        }
        _socialWorker.OnMessageAccepted -= OnMessageAccepted;
    }

    private void RefreshMessages()
    {
        FindSocialWorker();
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    /// <summary>
    /// Resolves the social worker first because the subscriptions below need it even when Init has
    /// not run yet.
    /// </summary>
    protected override void OnEnable()
    {
        FindSocialWorker();
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        _socialWorker.OnConsumeMessagePackFinished += OnConsumeMessagePackFinished;
        _socialWorker.OnServerSyncFinished += OnServerSyncFinished;

        _upButton.OnClickUIItem += UpButton_OnClickUIItem;
        _downButton.OnClickUIItem += DownButton_OnClickUIItem;

        if (_panels != null)
        {
            foreach (var panel in _panels)
            {
                panel.OnButtonPressed += OnPanelButtonPressed;
                panel.OnAnimationFinished += OnPanelAnimationEnds;
            }
        }
        _socialWorker.OnMessageAccepted += OnMessageAccepted;
    }

    /// <summary>
    /// Every panel with the same type and direction gets the result, since the event carries no
    /// panel reference. The paywall flag is set on any paywall reply, whatever success says.
    /// </summary>
    void OnMessageAccepted(InviteData data, PostMessageType type, bool request, bool success)
    {
        foreach (var panel in _panels)
        {
            if (panel.CheckPanel(type, request))
            {
                panel.ReportAcceptFinished(success);
            }
        }
        if (type == PostMessageType.Paywall)
        {
            _isPaywallUnlocked = true;
        }
    }

    void OnPanelButtonPressed(MailWindowPanel sender)
    {
        if (_test)
        {
            // Stands in for the server: after five seconds the acceptance handler receives success
            // for this panel's type and direction.
            StartCoroutine(TestAccept(sender.GetIdList(), sender.GetMessageType(), sender.IsRequest(), true));
        } else {
            PostMessageType type = sender.GetMessageType();
            bool isRequest = sender.IsRequest();

            // The invite title starts as a generic text and is replaced for the pairs handled
            // below; Boosters requests and NewFriend in either direction keep the generic one.
            string title = LangManager.GetText(LangElement.playWithFriends1);
            if (isRequest)
            {
                switch (type)
                {
                    case PostMessageType.Lives: 
                        title = LangManager.GetText(LangElement.lifeForYou);
                        break;
                    case PostMessageType.Paywall:
                        title = LangManager.GetText(LangElement.keyForYou);
                        break;
                }
            } else
            {
                switch (type)
                {
                    case PostMessageType.Lives:
                        title = LangManager.GetText(LangElement.thanksForLife);
                        break;
                    case PostMessageType.Paywall:
                        title = LangManager.GetText(LangElement.thaksForKey);
                        break;
                    case PostMessageType.Boosters:
                        title = LangManager.GetText(LangElement.thanksForBonus);
                        break;
                }
            }

            InviteData data = new InviteData(title, "https://apps.facebook.com/YOUR_APP_NAMESPACE");
            // All ids of the panel go into one invite, so the whole group is accepted in a single
            // call.
            data.UserIds = sender.GetIdList().ToArray();

            _socialWorker.AcceptPost(data, sender.GetMessageType(), sender.IsRequest());
        }
    }

    /// <summary>
    /// A failed accept leaves the panel in place; a successful one is unhooked and destroyed, and
    /// the remaining panels close the gap.
    /// </summary>
    void OnPanelAnimationEnds(MailWindowPanel sender, bool success)
    {
        if (success)
        {
            _panels.Remove(sender);

            sender.OnButtonPressed -= OnPanelButtonPressed;
            sender.OnAnimationFinished -= OnPanelAnimationEnds;
            Destroy(sender.gameObject);
            RecalculatePositions();
            RefreshLayout();
        }
    }

    IEnumerator TestAccept(List<string> ids, PostMessageType type, bool request, bool success)
    {
        Debug.Log("accept start");
        yield return new WaitForSeconds(5f);
        OnMessageAccepted(new InviteData("test", "test"), type, request, success);
        Debug.Log("accept end");
    }

    private void DownButton_OnClickUIItem(tk2dUIItem obj)
    {
        if (!_isAnimationEnabled)
        {
            // Scrolls one whole panel delta only while the offset has not reached the lowest
            // position computed as in RefreshLayout.
            Vector3 verticalPosition = _defaultPosition + (_panels.Count - maxItemsInFrame) * _panelsDelta;
            int realListLength = _panels.Count - 4;
            if (realListLength > 0)
            {
                if (_spawnPoint.localPosition.y < verticalPosition.y)
                {
                    _targetPosition = _targetPosition + _panelsDelta;
                    _isAnimationEnabled = true;
                }
            }
        }
    }

    private void UpButton_OnClickUIItem(tk2dUIItem obj)
    {
        if (!_isAnimationEnabled)
        {
            // Moves back by one delta while the offset is still past the starting position.
            if (_spawnPoint.localPosition.y > _defaultPosition.y)
            {
                _targetPosition = _targetPosition - _panelsDelta;
                _isAnimationEnabled = true;
            }
        }
    }

    private void OnConsumeMessagePackFinished(bool success)
    {
        // Forwards the social worker's message-pack result to the window-level indicator.
        Indication.ReportOperationEnd(success);
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        CloseWindow();
    }

    /// <summary>
    /// A successful sync only re-resolves the social worker; existing panels are not rebuilt. A
    /// failed sync closes the window.
    /// </summary>
    private void OnServerSyncFinished(bool success)
    {
        if (success)
        {
            RefreshMessages();
        } else {
            CloseWindow();
        }
    }

    void TakeLivesButton_OnClickUIItem(tk2dUIItem obj)
    {
    }

    void SendLivesButton_OnClickUIItem(tk2dUIItem obj)
    {
        SendLivesForFriendsAnalytics();
    }

    /// <summary>
    /// The callback fires before the base close handling, with the paywall flag gathered while the
    /// window was open.
    /// </summary>
    private void CloseWindow()
    {
        if (_callback != null)
        {
            _callback(_isPaywallUnlocked);
        }
        OnWindowClose();
    }

    public void OnShareEnds()
    {
    }

    /// <summary>
    /// Reports the mailbox gift-help event through the app's analytics sender with fixed field
    /// values.
    /// </summary>
    private void SendLivesForFriendsAnalytics()
    {
        AppController controller = AppController.GetInstance();
        AnalyticsEvent ev = new AnalyticsEvent();

        ev.event_id = "5.8";
        ev.event_name = "help to friend";
        ev.event_category = "friend gift";
        ev.screen = "mailbox";

        controller.AnalyticsSender.SendEvent(ev);
    }
}
