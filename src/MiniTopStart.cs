/*
 * Leaderboard list that sorts the padded person array by descending score, starts avatar downloads
 * and fills one item per person, so it needs at least as many items as persons.
 */
using System;
using UnityEngine;

public class MiniTopStart : MiniTopController {

    [SerializeField]
    private MiniTopItem[] _items;

    public override void Init(MiniTopPersonData player, MiniTopPersonData[] others = null)
    {
        base.Init(player, others);
        Array.Sort(_persons);
        LoadAvatars();
        RefreshGraphics();
    }

    protected override void RefreshGraphics()
    {
        for (int i = 0; i < _persons.Length; i++)
        {
            _items[i].Initialize(_persons[i]);
        }
    }

    protected override void OnAvatarLoaded(LoadedAvatarData data)
    {
        for (int i = 0; i < _items.Length; i++)
        {
            _items[i].OnAvatarLoaded(data);
        }

    }
}
