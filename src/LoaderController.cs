/*
 * Sets up a loading screen by choosing the logo sprite for the current language, filling the
 * loading label with translated text and pointing camera anchors at the main camera. Start runs
 * this once through Refresh, and Refresh is public and can be run again later.
 */
using UnityEngine;

public class LoaderController : MonoBehaviour
{
    public tk2dSprite[] LogoSprite;
    public TextMeshController LoadingLabel;    

    protected virtual void Start()
    {
        Refresh();
    }

    protected void OnEnable()
    {

    }

    private void UpdateCamera()
    {
        tk2dCamera tk2dCamera = Camera.main.GetComponent<tk2dCamera>();

        if(tk2dCamera != null)
        {
        }        
    }

    public void RefreshLogoSprite()
    {
        var lang = LangManager.CurrentLanguage;

        // Only Russian gets "logoRu"; every other language uses "logoEn". Null entries in
        // LogoSprite are skipped.
        if (lang == LangType.RU)
        {
            foreach (tk2dSprite sprite in LogoSprite)
            {
                if (sprite != null)
                {
                    sprite.SetSprite("logoRu");
                }
            }

        }
        else
        {
            foreach (tk2dSprite sprite in LogoSprite)
            {
                if (sprite != null)
                {
                    sprite.SetSprite("logoEn");
                }
            }
        }
    }

    protected void TranslateLoadingLabel()
    {
        if (LoadingLabel != null)
        {
            LoadingLabel.Text = LangManager.GetText(LangElement.LoadingLabel);
            LoadingLabel.Commit();
        }
    }

    public void Refresh()
    {
        RefreshLogoSprite();
        TranslateLoadingLabel();

        // Only direct children are checked; anchors deeper in the hierarchy keep their camera.
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            var anchor = gameObject.transform.GetChild(i).GetComponent<tk2dCameraAnchor>();
            if (anchor != null)
            {
                anchor.AnchorCamera = Camera.main;
            }
        }
    }
}
