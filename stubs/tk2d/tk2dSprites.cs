// Stand-in for 2D Toolkit's sprites and sprite collections: plain, they keep what they are given
// (sprite name, collection, colour, scale, size) and draw nothing. Only the members the game calls,
// plus the stand-in-only SpriteName (the name last set, for tests).
using System;
using UnityEngine;

// As in 2D Toolkit a sprite needs a MeshRenderer on its object (the game looks it up).
[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private string _spriteName = "";
    private tk2dSpriteCollectionData _collection; // not serialized: no placeholder child for it

    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public tk2dSpriteCollectionData Collection { get { return _collection; } }

    /// Stand-in only: the sprite name given to SetSprite(string).
    public string SpriteName { get { return _spriteName; } }

    public bool SetSprite(string spriteName)
    {
        _spriteName = spriteName;
        return true;
    }

    public bool SetSprite(tk2dSpriteCollectionData collection, int spriteId)
    {
        _collection = collection;
        return true;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    /// A new object holding a sprite whose collection (on its own object) is made from the texture.
    public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
    {
        var collection = new GameObject("SpriteCollection").AddComponent<tk2dSpriteCollectionData>();
        var go = new GameObject("Sprite");
        go.AddComponent<tk2dSprite>().SetSprite(collection, 0);
        return go;
    }
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] private Vector2 _dimensions = new Vector2(50, 50);

    public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }
}

/// In 2D Toolkit a collection is a component on its own object (the game reaches its gameObject).
public class tk2dSpriteCollectionData : MonoBehaviour
{
}

public class tk2dSpriteCollectionSize
{
}

public static class tk2dSystem
{
    /// Missing art is a blank placeholder: a new blank T (a component on a new object for component types).
    public static T LoadResourceByName<T>(string name) where T : UnityEngine.Object
    {
        if (typeof(Component).IsAssignableFrom(typeof(T)))
            return (T)(UnityEngine.Object)new GameObject(name).AddComponent(typeof(T));
        return (T)Activator.CreateInstance(typeof(T), true);
    }
}
