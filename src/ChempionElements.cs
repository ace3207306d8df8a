/*
 * Serializable inspector bundle of one user's avatar, placeholder, score label, id and load flag.
 */
using System;
using UnityEngine;

[Serializable]
public class ChempionElements
{
    public SpriteRenderer UserAvatar;
    public GameObject DummyAvatar;
    public TextMeshController Score;
    [HideInInspector]
    public string userId;
    public bool avatarLoaded;
}
