/*
 * Drives the field screen's buttons and the backdrop panels shown behind windows. Start hides the
 * panels, hands WindowPoint's position to the shared WindowsController and picks the boom caption
 * for the current language. OnEnable and OnDisable attach and detach the button clicks and the
 * controller's show and close events, so the panels turn on when a window opens and off once the
 * last one closes. The exit button and Escape both go through TryExit.
 */
using UnityEngine;

public class FieldGUIController : MonoBehaviour
{
	public tk2dUIItem ExitButton;
	public tk2dUIItem SettingsButton;
	public Transform WindowPoint;
	public tk2dUIItem LivesButton;
	public tk2dUIItem BoomButton;
	public tk2dSprite BoomCaptionSprite;
	public GameObject[] WindowsPanels;
	public PostLevelWindowHelper WindowHelper;

	void Start ()
	{
		SetWindowGUIActive (false);
		AppController.GetInstance ().WindowsController.SetWindowPoint (WindowPoint.position);
		UpdateLanguage ();
	}



	void OnEnable ()
	{
		if (ExitButton != null) {
			ExitButton.OnClickUIItem += ExitButton_OnClickUIItem;
		}

		if (SettingsButton != null) {
			SettingsButton.OnClickUIItem += SettingsButton_OnClickUIItem;
		}

		if (BoomButton != null) {
			BoomButton.OnClickUIItem += OnBoomButtonPressed;
		}

		AppController.GetInstance ().WindowsController.OnShowWindow += WindowsController_OnShowWindow;
		AppController.GetInstance ().WindowsController.OnCloseWindow += WindowsController_OnCloseWindow;
	}

	void WindowsController_OnShowWindow (BaseWindow window)
	{
		SetWindowGUIActive (true);
	}

	void WindowsController_OnCloseWindow (BaseWindow window)
	{
		// The test is at most one rather than zero, so the panels hide when the count read during
		// the close event is one or zero.
		if (AppController.GetInstance ().WindowsController.WindowsCount () <= 1) {
			SetWindowGUIActive (false);
		}

	}

	void SetWindowGUIActive (bool active)
	{
		if (WindowsPanels != null) {
			for (int i = 0; i < WindowsPanels.Length; i++) {
				if (WindowsPanels [i] != null) {
					WindowsPanels [i].SetActive (active);
				}
			}
		}
	}

	/// <summary>
	/// The button and window event handlers added in OnEnable are removed here.
	/// </summary>
	void OnDisable ()
	{
		if (ExitButton != null) {
			ExitButton.OnClickUIItem -= ExitButton_OnClickUIItem;
		}

		if (SettingsButton != null) {
			SettingsButton.OnClickUIItem -= SettingsButton_OnClickUIItem;
		}

		if (BoomButton != null) {
			BoomButton.OnClickUIItem -= OnBoomButtonPressed;
		}

		AppController.GetInstance ().WindowsController.OnShowWindow -= WindowsController_OnShowWindow;
		AppController.GetInstance ().WindowsController.OnCloseWindow -= WindowsController_OnCloseWindow;
	}

	void OnBoomButtonPressed (tk2dUIItem obj)
	{
	}

	void OnLivesButtonPressed (tk2dUIItem obj)
	{
		WindowsController wc = AppController.GetInstance ().WindowsController;

		BuyLivesWindow win = wc.ShowWindow (WindowType.BuyLives) as BuyLivesWindow;

		win.Init (true, BuyLivesReason.Store);
	}

	void SettingsButton_OnClickUIItem (tk2dUIItem obj)
	{
		AppController.GetInstance ().WindowsController.ShowWindow (WindowType.Settings);
	}

	void ExitButton_OnClickUIItem (tk2dUIItem obj)
	{
		TryExit ();
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			TryExit ();
		}
	}

	/// <summary>
	/// With any window open, Escape and the exit button do nothing here; WindowHelper is asked to
	/// exit only on a bare field.
	/// </summary>
	void TryExit ()
	{
		if (AppController.GetInstance ().WindowsController.WindowsCount () == 0) {
			WindowHelper.TryExit ();
		}
	}




	void UpdateLanguage ()
	{
		// Only English and Russian set a caption; any other language leaves the sprite as it was
		// in the scene.
		switch (LangManager.CurrentLanguage) {
		
		case LangType.EN:
			
			if (BoomCaptionSprite != null) {
				BoomCaptionSprite.SetSprite ("boomButtonEn");
			}



			break;
		
		case LangType.RU:
			
			if (BoomCaptionSprite != null) {
				
				BoomCaptionSprite.SetSprite ("boomButtonRu");
			}

			break;
		}
      
	}
}
