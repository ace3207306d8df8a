/*
 * Shop slot for one postcard: Refresh draws its picture, frame and price from the given info,
 * choosing a free or paid look, and a click raises OnCardButtonPressed with that info.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PostCardSlot : MonoBehaviour {

    [SerializeField]
    private tk2dBaseSprite _mainPicture;
    [SerializeField]
    private tk2dBaseSprite _framePicture;
    [SerializeField]
    private TextMeshController _priceText;
    [SerializeField]
    private GameObject _coin;
    [SerializeField]
    private tk2dUIItem _mainButton;

    private PostCardInfo _currentInfo;

    /// <summary>
    /// Sends the info from the last Refresh; before any Refresh it is null.
    /// </summary>
    public event Action<PostCardInfo> OnCardButtonPressed;         

    public void Refresh(PostCardInfo info)
    {
        _currentInfo = info;
        if (_currentInfo.IsFree())
        {
            _priceText.Text = LangManager.GetText(LangElement.SendPostcardWindowFreeLabel);
            _coin.gameObject.SetActive(false);
            _framePicture.SetSprite("Free_Frame");           
        } else {
            string priceTemplate = LangManager.GetText (LangElement.SendPostcardWindowPriceLabel);
            // The price is inserted into the localized template, and the coin icon is shown only
            // for paid cards.
            _priceText.Text = string.Format(priceTemplate, _currentInfo.Price);
            _coin.gameObject.SetActive(true);
            _framePicture.SetSprite("Golden_frame");
        }

        // Sprite name plus language suffix: a sprite named card becomes card_en in any language
        // except Russian, which uses the bare name.
        _mainPicture.SetSprite(_currentInfo.SpriteName + GetLangSuffix());
        _priceText.Commit();
    }

    void OnEnable()
    {
        _mainButton.OnClickUIItem += OnMainButtonPressed;
    }

    void OnDisable()
    {
        _mainButton.OnClickUIItem -= OnMainButtonPressed;
    }

    /// <summary>
    /// Only Russian falls through to the empty suffix; every other language returns the English
    /// one.
    /// </summary>
    private string GetLangSuffix()
    {
        LangType lang = LangManager.CurrentLanguage;

        switch (lang)
        {
            case LangType.RU:
                break;
            default:
                return "_en";
        }
        return string.Empty;
    }

    void OnMainButtonPressed(tk2dUIItem sender)
    {
        if (OnCardButtonPressed != null)
        {
            OnCardButtonPressed(_currentInfo);
        }
    }
}
