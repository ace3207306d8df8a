/*
 * Displays one friend in a selectable list, with name, check mark, a greyed-out filtered state and
 * an avatar that loads asynchronously. SetUser stores the profile id, shows the placeholder and
 * asks the shared AvatarLoader for the picture. Each element subscribes to the loader's
 * OnAvatarLoaded while enabled, and OnAvatarLoaded applies only data whose Id matches this
 * element's user.
 */
using UnityEngine;

public class FriendElement : MonoBehaviour
{
    public tk2dUIItem SelectButton;
    public GameObject DummyAvatar;
    
    public SpriteRenderer UserAvatar;
    public TextMeshController NameText;
    public GameObject Checked;
    public bool ShowFullName;
    
    private string _userId;
    private bool _checked;
    /// <summary>
    /// Taken from AppController the first time it is needed and kept afterwards.
    /// </summary>
    private AvatarLoader _loader;

    private bool _avatarLoaded;

    [SerializeField]
    private tk2dSprite _backSprite;
    [SerializeField]
    private tk2dSprite _frameSprite;
    [SerializeField]
    private GameObject _selectGroup;
    
    // Use this for initialization
    void Start()
    {
    }
    
    public void SetFiltered(bool filtered)
    {
        // Filtered entries cannot be selected; the back sprite also moves from x -12 to 0.
        SelectButton.enabled = !filtered;
        _selectGroup.SetActive(!filtered);
        if (filtered)
        {
            _backSprite.SetSprite("Grey_back");
            _frameSprite.SetSprite("Grey_frame");
            _backSprite.transform.localPosition = new Vector3(0,0,0);
        }
        else
        {
            _backSprite.SetSprite("Deer_food_back");
            _frameSprite.SetSprite("Ava_frame_purple");
            _backSprite.transform.localPosition = new Vector3(-12, 0, 0);
        }
    }

	protected void OnEnable()
	{
        FindAvatarLoader();
        if (_loader != null)
        {
            _loader.OnAvatarLoaded += OnAvatarLoaded;
        }
	}

    protected void OnDisable()
    {
        // If the loader was never found, it is looked up here so the handler removal targets it.
        FindAvatarLoader();
        if (_loader != null)
        {
            _loader.OnAvatarLoaded -= OnAvatarLoaded;
        }
    }
    
	public void SetChecked(bool state)
    {
        _checked = state;
        Checked.SetActive(_checked);
    }

	public bool IsChecked()
	{
		return _checked;
	}

    public void SetUser(string userId)
    {
        SocialProfile profile = AppController.GetInstance().SocialWorker.GetFriendSocialProfile(userId);
        SetUser(profile);
    }
    
    public void SetUser(SocialProfile profile)
    {
        // A null profile shows the placeholder but leaves _userId and the name label unchanged.
        if (profile == null)
        {
            UserAvatar.gameObject.SetActive(false);
            DummyAvatar.SetActive(true);
            return;
        }
        
        _userId = profile.Uid;
        
        if (NameText != null)
        {
            NameText.Text = ShowFullName? profile.Name : profile.FirstName;
            NameText.Commit();
        }

        // The real avatar stays hidden until a matching OnAvatarLoaded event arrives.
        UserAvatar.gameObject.SetActive(false);
        DummyAvatar.SetActive(true);
        
        // A loader that was missing at enable is found here, and the handler OnEnable could not
        // add is added now.
        if (_loader == null && enabled && gameObject.activeInHierarchy)
        {
            OnEnable();
        }
        FindAvatarLoader();
        // No request is made for an empty picture URL, so the placeholder remains.
        if (_loader && !string.IsNullOrEmpty(profile.PictureUrl))
        {
            _loader.LoadAvatar(profile.PictureUrl, _userId, true);
        }
    }
    
    public string GetUserId()
    {
        return _userId;
    }
    
    private void FindAvatarLoader()
    {
        if (_loader == null)
        {
            _loader = AppController.GetInstance().AvatarLoader;
        }
    }
    
    private void OnAvatarLoaded(LoadedAvatarData data)
    {
        // The loader raises the event for every avatar it loads, so data with another Id is
        // ignored.
        if (string.IsNullOrEmpty(_userId)) return;
        
        if (data != null && data.Texture != null && data.Id == _userId)
        {
            Rect spriteRect = new Rect(0, 0, data.Texture.width, data.Texture.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            
            // The 0.5, 0.5 pivot centres the sprite, and 1.4 pixels per unit sets its displayed
            // size.
            UserAvatar.sprite = Sprite.Create(data.Texture, spriteRect, pivot, 1.4f);
            UserAvatar.gameObject.SetActive(true);
            DummyAvatar.SetActive(false);

            _avatarLoaded = true;
        }
    }
    
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
    
    public bool IsActive()
    {
        // activeSelf reflects only this object's own flag, not whether its parents are active.
        return gameObject.activeSelf;
    }
}
