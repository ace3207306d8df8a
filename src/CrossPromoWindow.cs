/*
 * Promotes another app. The play button opens a store link chosen by platform. Either button marks
 * the promo as consumed, closes the window and then tells the callback whether play was pressed.
 * OnEnable and OnDisable skip the base versions, so only OnCloseButtonPressed handles the close
 * button here.
 */
using System;
using UnityEngine;

public class CrossPromoWindow : BaseWindow
{
    public tk2dUIItem PlayButton;
    public tk2dSprite PlayButtonGraphics;
    public tk2dSprite BackgroundGraphics;
    public string GooglePlayURL;
    public string AppStoreURL;

    private Action<bool> _callback;

    private void Start()
    {
        Refresh();
    }

    public void SetCallback(Action<bool> callback)
    {
        _callback = callback;
    }
  
    protected override void OnEnable()
    {
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        PlayButton.OnClickUIItem += OnPlayButtonPressed;
    }

    protected override void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        PlayButton.OnClickUIItem -= OnPlayButtonPressed;
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        UserDataHolder.ConsumeCrossPromo();
        OnWindowClose();
        if (_callback != null)
        {
            _callback.Invoke(false);
        }
    
    }


    private void OnPlayButtonPressed(tk2dUIItem obj)
    {
        UserDataHolder.ConsumeCrossPromo();
        string URL = string.Empty;
        // Android and the editor use the Google Play link, and iPhone uses the App Store link. Any
        // other platform leaves the URL empty, so nothing opens, but the promo is still consumed
        // and the callback still gets true.
        if (Application.platform == RuntimePlatform.Android)
        {
            URL = GooglePlayURL;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            URL = AppStoreURL;
        }
        else if (Application.isEditor)
        {
            URL = GooglePlayURL;
        }

        if (!String.IsNullOrEmpty(URL))
        {
            Application.OpenURL(URL);
        }
        OnWindowClose();

        if (_callback != null)
        {
            _callback.Invoke(true);
        }
    }

   

    public virtual void Refresh()
    {
        if (PlayButtonGraphics != null)
        {
            LangType language = LangManager.CurrentLanguage;
            // Russian gets its own button sprite; every other language uses the default one.
            switch (language)
            {
                default:
                    PlayButtonGraphics.SetSprite("Play_button");
                    break;
                case LangType.RU:
                    PlayButtonGraphics.SetSprite("Play_button_rus");
                    break;
            }
            
        }
    }

    public void SetPromoPicture(tk2dSpriteCollectionData collection)
    {
        // Sets sprite 0 of the given collection, then hides the background's MeshRenderer.
        BackgroundGraphics.SetSprite(collection, 0);
        BackgroundGraphics.GetComponent<MeshRenderer>().enabled = false;
    }
}
