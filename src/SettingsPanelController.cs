/*
 * Drives a settings menu through the Animator bool "active": the settings button opens or closes
 * it, and the exit button only closes it. The music and sound buttons flip and save the matching
 * option, refresh their indicator objects and close the menu. Handlers are attached in OnEnable
 * and detached in OnDisable behind the same null checks, so a disabled panel gets no clicks and
 * unassigned buttons are skipped. A separate button asks the app's window controller to show the
 * Settings window.
 */
using System;
using UnityEngine;

public class SettingsPanelController : MonoBehaviour {
    private const String ACTIVE = "active";

    /// <summary>
    /// Raised after the open or close toggle and passed the clicked item, so listeners see the
    /// Animator's new state.
    /// </summary>
    public event Action<tk2dUIItem> OnClickSettingsButton;
   
    public tk2dUIItem SettingsButton;
    public Animator SettingsAnimator;
    public tk2dUIItem MusicButton;
    public tk2dUIItem SoundButton;
    public tk2dUIItem ExitButton;
    public tk2dUIItem OpenSettingsButton;
    public GameObject MusicLine;
    public GameObject SoundLine;

    private void Start() {
        RefreshGraphics();
    }

    private void OnEnable() {
        if (SettingsButton != null) {
            SettingsButton.OnClickUIItem += OnSettingsButtonPressed;
        }
        if (MusicButton != null) {
            MusicButton.OnClickUIItem += OnMusicButtonPressed;
        }

        if (SoundButton != null) {
            SoundButton.OnClickUIItem += OnSoundButtonPressed;
        }

        if (ExitButton != null) {
            ExitButton.OnClickUIItem += OnExitButtonPressed;
        }

        if (OpenSettingsButton != null) {
            OpenSettingsButton.OnClickUIItem += OpenSettingsButton_OnClickUIItem;
        }
    }

    private void OnDisable() {
        if (SettingsButton != null) {
            SettingsButton.OnClickUIItem -= OnSettingsButtonPressed;
        }

        if (MusicButton != null) {
            MusicButton.OnClickUIItem -= OnMusicButtonPressed;
        }

        if (SoundButton != null) {
            SoundButton.OnClickUIItem -= OnSoundButtonPressed;
        }

        if (ExitButton != null) {
            ExitButton.OnClickUIItem -= OnExitButtonPressed;
        }
        if (OpenSettingsButton != null) {
            OpenSettingsButton.OnClickUIItem -= OpenSettingsButton_OnClickUIItem;
        }
    }

    private void OpenSettingsButton_OnClickUIItem(tk2dUIItem obj) {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Settings);
    }

    private void OnSettingsButtonPressed(tk2dUIItem obj) {
        if (SettingsAnimator != null) {
            if (SettingsAnimator.GetBool(ACTIVE)) {
                SettingsAnimator.SetBool(ACTIVE, false);
            } else {
                SettingsAnimator.SetBool(ACTIVE, true);
            }

        }

        if (OnClickSettingsButton != null) {
            OnClickSettingsButton(obj);
        }
    }

    /// <summary>
    /// Reports the menu as open only when an Animator is assigned and its active flag is set.
    /// </summary>
    public bool IsActiveNow() {
        return SettingsAnimator != null ? SettingsAnimator.GetBool(ACTIVE) : false;
    }

    /// <summary>
    /// Only the music toggle notifies AppController, and it does so after saving, so the new value
    /// is already stored when reported.
    /// </summary>
    private void OnMusicButtonPressed(tk2dUIItem obj) {
        UserDataHolder.Options.Music = !UserDataHolder.Options.Music;
        UserDataHolder.SaveOptions();
        AppController.GetInstance().ReportMusicSettingsChanges();
        RefreshGraphics();
        if (SettingsAnimator != null) {
            SettingsAnimator.SetBool(ACTIVE, false);
        }
    }

    private void OnSoundButtonPressed(tk2dUIItem obj) {
        UserDataHolder.Options.Sound = !UserDataHolder.Options.Sound;
        UserDataHolder.SaveOptions();
        RefreshGraphics();
        if (SettingsAnimator != null) {
            SettingsAnimator.SetBool(ACTIVE, false);
        }
    }

    /// <summary>
    /// Each indicator object is shown while its option is off. MusicLine and SoundLine are used
    /// without null checks, so both must be assigned before Start runs.
    /// </summary>
    private void RefreshGraphics() {
        MusicLine.SetActive(!UserDataHolder.Options.Music);
        SoundLine.SetActive(!UserDataHolder.Options.Sound);
    }

    private void OnExitButtonPressed(tk2dUIItem obj) {

        if (SettingsAnimator != null) {
            SettingsAnimator.SetBool(ACTIVE, false);
        }
    }
}
