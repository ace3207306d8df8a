/*
 * Base for small leaderboard views: Init fills a fixed-size person array with the player first and
 * the others, sorted by score, after it, padding empty slots with dummy entries; subclasses then
 * sort, draw and start avatar downloads. Avatar results arrive through the shared loader's event
 * while the component is enabled and go to the OnAvatarLoaded override.
 */
using UnityEngine;
using System;

public class MiniTopController : MonoBehaviour
{
    protected MiniTopPersonData[] _persons;
    protected AvatarLoader _loader;

    public virtual void Init(MiniTopPersonData player, MiniTopPersonData[] others = null)
    {
        FindAvatarLoader();
        // The size comes from the constant, not the input: with three slots and one other person,
        // slot 1 holds that person and slot 2 keeps the dummy for index 2.
        _persons = new MiniTopPersonData[Constants.LEVEL_TOP_COUNT];
        _persons[0] = new MiniTopPersonData();
        _persons[0].Copy(player);
        if (others != null)
        {
            // Sorts the caller's array in place, highest score first.
            Array.Sort(others);
        }
        for (int i = 1; i < _persons.Length; i++)
        {
            _persons[i] = new MiniTopPersonData();
            _persons[i].MakeDummy(i);
            if (others != null)
            {
                int index = i - 1;
                if (index >= 0 && index < others.Length)
                {
                    _persons[i].Copy(others[index]);
                }
            }
        }
    }

    /// <summary>
    /// Only entries with a picture URL are requested, each with its person id so the reply can be
    /// matched.
    /// </summary>
    protected void LoadAvatars()
    {
        for (int i = 0; i < _persons.Length; i++)
        {
            if (!String.IsNullOrEmpty(_persons[i].PictureUrl))
            {
                _loader.LoadAvatar(_persons[i].PictureUrl, _persons[i].Id, true);
            }
        }
    }

    protected virtual void RefreshGraphics()
    { }

    protected virtual void OnAvatarLoaded(LoadedAvatarData data)
    { }

    protected virtual void OnEnable()
    {
        FindAvatarLoader();
        _loader.OnAvatarLoaded += OnAvatarLoaded;
    }

    protected virtual void OnDisable()
    {
        _loader.OnAvatarLoaded -= OnAvatarLoaded;
    }

    protected void FindAvatarLoader() {
        if (_loader == null)
        {
            _loader = AppController.GetInstance().AvatarLoader;
        }
    } 
}
