/*
 * Shows one leaderboard entry: a placeholder sprite until a downloaded avatar whose id matches the
 * stored person id arrives, then the real texture on a renderer with the placeholder hidden.
 */
using UnityEngine;

public class BaseMiniTopItem : MonoBehaviour {

    [SerializeField]
    protected Renderer _realAvatarRenderer;
    [SerializeField]
    protected tk2dBaseSprite _dummy;

    protected string _personId;

    public virtual void Initialize(MiniTopPersonData data)
    {
        if (data != null)
        {
            if (string.IsNullOrEmpty(data.PictureUrl))
            {
                _dummy.SetSprite(data.SpriteName);
            }
            if (!string.IsNullOrEmpty(data.Id))
            {
                _personId = data.Id;
            }
        }
    }

    public virtual void OnAvatarLoaded(LoadedAvatarData data)
    {
        // Avatar results reach every item, so the id comparison picks out this entry's own
        // picture; until an id is stored nothing is applied.
        if (data != null && !string.IsNullOrEmpty(_personId) && data.Id == _personId)
        {
            _realAvatarRenderer.enabled = true;
            _realAvatarRenderer.material.mainTexture = data.Texture;
            _dummy.gameObject.SetActive(false);
        }
    }

}
