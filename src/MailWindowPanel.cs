/*
 * One mailbox row for a single message type and direction: it shows an icon, localized texts and
 * as many friends as it has friend slots, and reports presses and indication results to its owner.
 * A press raises OnButtonPressed and starts the busy indication; the owner later calls
 * ReportAcceptFinished, and when the indication's animation completes the panel raises
 * OnAnimationFinished with the same success flag. CheckPanel lets the owner route a result to
 * panels by type and direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class MailWindowPanel : MonoBehaviour
{

    [SerializeField]
    private FriendElement[] _friendElements;

    [SerializeField]
    private tk2dUIItem _mainButton;
    [SerializeField]
    private tk2dSprite _itemIcon;
    [SerializeField]
    private TextMeshController _label;
    [SerializeField]
    private TextMeshController _buttonLabel;

    public event System.Action<MailWindowPanel> OnButtonPressed = null;
    public event System.Action<MailWindowPanel, bool> OnAnimationFinished = null;

    private PostMessageType _type;
    private bool _request;
    /// <summary>
    /// Kept by reference, so GetIdList returns the very list passed to Init.
    /// </summary>
    private List<string> _ids;

    [SerializeField]
    private BaseAsyncIndication _indication;

    /// <summary>
    /// Ids beyond the number of friend slots are not shown, and slots beyond the id count keep
    /// their previous content.
    /// </summary>
    public void Init(PostMessageType type, bool request, List<string> ids)
    {
        _type = type;
        _request = request;
        _ids = ids;

        RefreshIcon();
        RefreshText();

        for (int i = 0; i < _friendElements.Length; i++)
        {
            if (i < _ids.Count) {
                _friendElements[i].SetUser(_ids[i]);
            }
        }
    }

    public void ReportAcceptFinished(bool success)
    {
        _indication.ReportOperationEnd(success);
    }

    /// <summary>
    /// Matches on both type and direction, so two panels with equal pairs would both match.
    /// </summary>
    public bool CheckPanel(PostMessageType type, bool request)
    {
        return type == _type && request == _request;
    }

    /// <summary>
    /// Subscriptions follow enable state, so a disabled panel ignores clicks and indication events.
    /// </summary>
    void OnEnable()
    {
        _mainButton.OnClickUIItem += OnMainButtonPressed;
        _indication.OnAnimationFinished += OnIndicationAnimationFinished;
    }

    void OnDisable()
    {
        _mainButton.OnClickUIItem -= OnMainButtonPressed;
        _indication.OnAnimationFinished -= OnIndicationAnimationFinished;
    }

    /// <summary>
    /// Relays the indication's finish to the owning window with this panel as sender.
    /// </summary>
    void OnIndicationAnimationFinished(bool success) {
        if (OnAnimationFinished != null)
        {
            OnAnimationFinished(this, success);
        }
    }

    /// <summary>
    /// The listener sees the press before the busy indication starts.
    /// </summary>
    void OnMainButtonPressed(tk2dUIItem obj)
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed(this);
        }
        _indication.ReportOperationStart();
    }

    /// <summary>
    /// Types without a case leave the icon sprite and scale unchanged.
    /// </summary>
    private void RefreshIcon()
    {
        switch (_type)
        {
            case PostMessageType.Lives:
                {
                    _itemIcon.SetSprite("item_live");
                    _itemIcon.scale = new Vector3(0.7f, 0.7f, 1);
                }
                break;
            case PostMessageType.NewFriend:
                {
                    _itemIcon.SetSprite("item_coins");
                    _itemIcon.scale = new Vector3(0.8f, 0.8f, 1);
                }
                break;
            case PostMessageType.Paywall:
                {
                    _itemIcon.SetSprite("item_paywall");
                    _itemIcon.scale = Vector3.one;
                }
                break;
            case PostMessageType.Boosters:
                {
                    _itemIcon.SetSprite("item_boosters");
                    _itemIcon.scale = Vector3.one;
                }
                break;
        }
    }

    /// <summary>
    /// NewFriend and Boosters use one label for both directions; the button reads send for requests
    /// and accept for responses, and Commit applies the new texts.
    /// </summary>
    void RefreshText()
    {
        switch (_type)
        {
            case PostMessageType.Lives:
                {
                    if (_request)
                    {
                        _label.Text = LangManager.GetText(LangElement.MailLivesRequest);
                    } else
                    {
                        _label.Text = LangManager.GetText(LangElement.MailLivesResponse);
                    }
                }
                break;
            case PostMessageType.NewFriend:
                {
                    _label.Text = LangManager.GetText(LangElement.MailCoins);
                }
                break;
            case PostMessageType.Paywall:
                {
                    if (_request)
                    {
                        _label.Text = LangManager.GetText(LangElement.MailPaywallRequest);
                    }
                    else
                    {
                        _label.Text = LangManager.GetText(LangElement.MailPaywallResponse);
                    }
                }
                break;
            case PostMessageType.Boosters:
                {
                    _label.Text = LangManager.GetText(LangElement.MailBoostersResponse);
                }
                break;
        }
        if (_request)
        {
            _buttonLabel.Text = LangManager.GetText(LangElement.MailButtonSend);
        }
        else
        {
            _buttonLabel.Text = LangManager.GetText(LangElement.MailButtonAccept);
        }
        _buttonLabel.Commit();
        _label.Commit();
    }

    public bool IsRequest()
    {
        return _request;
    }

    public PostMessageType GetMessageType()
    {
        return _type;
    }

    public List<string> GetIdList()
    {
        return _ids;
    }
}
