/*
 * Three-column podium for a level leaderboard: after the base builds the padded person list, it is
 * sorted by descending score and placed so first place takes the middle column, second the left
 * and third the right. Avatar results go to every column, which filter by id.
 */
using System;
using UnityEngine;

public class MiniTopChampion : MiniTopController {

    [SerializeField]
    private BaseMiniTopItem[] _columns;

    public override void Init(MiniTopPersonData player, MiniTopPersonData[] others = null)
    {
        Debug.Log("init-called");
        base.Init(player, others);
        // Re-sorts because the player at index 0 was not ordered with the others.
        Array.Sort(_persons);
        RefreshGraphics();
        LoadAvatars();
    }

    protected override void RefreshGraphics()
    {
        _columns[1].Initialize(_persons[0]);
        if (_persons.Length > 1)
        {
            _columns[0].Initialize(_persons[1]);
        }
        if (_persons.Length > 2)
        {
            _columns[2].Initialize(_persons[2]);
        }
    }

    protected override void OnAvatarLoaded(LoadedAvatarData data)
    {
        for (int i = 0; i < _columns.Length; i++)
        {
            _columns[i].OnAvatarLoaded(data);
        }

    }

}
