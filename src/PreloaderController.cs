/*
 * Localizes a loading screen when it starts. Each non-null logo sprite gets "logoRu" for RU and
 * "logoEn" for any other language, and the loading label gets its translated text. Start is
 * protected virtual and the steps it calls are protected, so a subclass can override or rerun
 * them.
 */
using UnityEngine;

public class PreloaderController : MonoBehaviour
{

    public tk2dSprite Background;
    public tk2dSprite[] LogoSprite;
    public TextMeshController LoadingLabel;

    // Use this for initialization
    protected virtual void Start()
    {
        RescaleBackground();
        ChangeLogoSprite();
        TranslateLoadingLabel();
    }

    protected void ChangeLogoSprite()
    {
        LangType lang = LangManager.CurrentLanguage;

        switch (lang)
        {
            case LangType.RU:
                foreach (var sprite in LogoSprite)
                {
                    // Empty slots in the sprite array are skipped.
                    if (sprite != null)
                    {
                        sprite.SetSprite("logoRu");
                    }
                }
                break;
            default:
                foreach (var sprite in LogoSprite)
                {
                    if (sprite != null)
                    {
                        sprite.SetSprite("logoEn");
                    }
                }
                break;
        }
     }

    protected void TranslateLoadingLabel()
    {
        // A screen without a label skips translation.
        if (LoadingLabel != null)
        {
            LoadingLabel.Text = LangManager.GetText(LangElement.LoadingLabel);
            LoadingLabel.Commit();
        }
    }

    protected void RescaleBackground()
    {
    }
}
