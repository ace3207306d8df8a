/*
 * Leaderboard entry that also prints the score and always takes the person's id, even an empty
 * one.
 */
using UnityEngine;


public class MiniTopItem : BaseMiniTopItem
{

    [SerializeField]
    protected TextMeshController _scoreTextMesh;

    public override void Initialize(MiniTopPersonData person)
    {
        base.Initialize(person);
        _scoreTextMesh.Text = person.Score.ToString();
        _scoreTextMesh.Commit();
        _personId = person.Id;
    }
}
