/*
 * Runs the checkpoint at the end of a season that leads to the next one. SetSeason works out a
 * state from saved progress and redraws the button; a click only raises OnButtonPressed for
 * outside code to handle.
 */
using System;
using UnityEngine;

public class PlayPaywallButtonController : MonoBehaviour
{
    private const string ACTIVE = "Active";

    [SerializeField]
    private tk2dSpriteAnimator _spriteAnimator;
    [SerializeField]
    private Animator _objectAnimator;
    [SerializeField]
    private tk2dUIItem _mainButton;

    [SerializeField]
    private GameObject _portal;
    [SerializeField]
    private GameObject _simple;

    public int Season;
    private PaywallCheckpointState _state;

    public event Action OnButtonPressed;

    public void SetSeason(int season)
    {
        Season = season;
        this.CalculateState();
        this.RefreshGraphics();
    }

    /// <summary>
    /// Closed until level index 19 of the season is passed; after that, Passed if the season
    /// reports as opened, otherwise Opened.
    /// </summary>
    private void CalculateState()
    {
        if (UserDataHolder.IsLevelPassed(Season, 19))
        {
            if (UserDataHolder.IsSeasonOpened(Season))
                _state = PaywallCheckpointState.Passed;
            else
                _state = PaywallCheckpointState.Opened;
        }
        else
            _state = PaywallCheckpointState.Closed;
    }

    public void RefreshGraphics()
    {
        switch (_state)
        {
            case PaywallCheckpointState.Closed:
                _portal.SetActive(false);
                _simple.SetActive(true);
                _spriteAnimator.gameObject.SetActive(false);
                _objectAnimator.SetBool(ACTIVE, false);
                break;
            case PaywallCheckpointState.Opened:
                _portal.SetActive(false);
                _simple.SetActive(true);
                _spriteAnimator.gameObject.SetActive(true);
                _objectAnimator.SetBool(ACTIVE, true);
                break;
            // Passed leaves the Active bool on _objectAnimator at whatever the previous state set.
            case PaywallCheckpointState.Passed:
                _portal.SetActive(true);
                _simple.SetActive(false);
                _spriteAnimator.gameObject.SetActive(false);
                break;
        }
    }

    private void OnEnable()
    {
        _mainButton.OnClickUIItem += OnMainButtonClick;
    }

    private void OnDisable()
    {
        _mainButton.OnClickUIItem -= OnMainButtonClick;
    }

    private void OnMainButtonClick(tk2dUIItem obj)
    {
        // The event is raised only when something has subscribed.
        if(OnButtonPressed != null)
            OnButtonPressed();
    }
}
