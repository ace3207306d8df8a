/*
 * Defines grid coordinates and the base behaviour shared by field items. It places items on the
 * grid under a parent transform and reports damage to a TilesDestroyer without destroying the
 * item. It can also link an item to a Box, Wreath or Yeti that covers or holds it. GetTransform
 * must have run, from Start, Init or InitAtPosition, before RefreshPosition, because
 * RefreshPosition uses the cached transform. Subclasses override RefreshGraphics, which runs after
 * placement and after a Box or Wreath link changes, and they override the damage methods to change
 * how a hit is handled.
 */
using System;
using UnityEngine;

[Serializable]
public struct ItemCoords
{
    public int I;
    public int J;

    public ItemCoords(int i, int j)
    {
        I = i;
        J = j;
    }

    public override string ToString()
    {
        // Coordinates I = 2 and J = 5 give "(2,5)".
        return string.Format("({0},{1})", I, J);
    }
}

public class BaseItem : MonoBehaviour
{
    public tk2dSprite MainSprite;
    public ItemCoords Coords;

    /// <summary>
    /// Cached by GetTransform and null until Start, Init or InitAtPosition has run.
    /// </summary>
    protected Transform _transform;
    public Transform MainGraphicsTransform;
    public ItemType Type;

    public FieldController MyFieldController;

    /// <summary>
    /// Read by DamageYeti. It is not assigned in this class; subclasses such as Elf set it when
    /// they are hit.
    /// </summary>
    protected TilesDestroyer _currentDestroyer;
    /// <summary>
    /// Set through SetItemDestroyData and passed back to the destroyer with every damage report.
    /// </summary>
    protected ItemDestroyData _currentDestroyData;

    protected Box _boxObject;

    protected Wreath _wreathObject;

    protected Yeti _yetiObject;

    protected void GetTransform()
    {
        // Looks up the component once, and later calls reuse the cached reference.
        if (_transform == null)
        {
            _transform = transform;
        }
    }

    protected virtual void Start()
    {
        GetTransform();
    }

    protected virtual void Update()
    {
    }

    public virtual void Init(ItemCoords coords, Transform parent, ItemType type, FieldController fieldController)
    {
        GetTransform();
        // The parent is set first, so the local position below is taken relative to the new
        // parent.
        _transform.parent = parent;
        _transform.localPosition = GetLocalPosition(coords);
        Coords = coords;
        Type = type;
        MyFieldController = fieldController;
        RefreshGraphics();
    }

    /// <summary>
    /// Works like Init but uses an explicit local position instead of one derived from coords.
    /// Coords and the visual position can therefore differ until RefreshPosition is called.
    /// </summary>
    public void InitAtPosition(ItemCoords coords, Vector3 localPos, Transform parent, ItemType type, FieldController fieldController)
    {
        GetTransform();
        _transform.parent = parent;
        _transform.localPosition = localPos;
        Coords = coords;
        Type = type;
        MyFieldController = fieldController;
        RefreshGraphics();
    }

    public static Vector3 GetLocalPosition(ItemCoords coords)
    {
        // Columns grow to the right and rows grow downward. With cell size c, coords (2,3) give
        // (2c, -3c, 0).
        return new Vector3(coords.I * Constants.CELL_SIZE, coords.J * -Constants.CELL_SIZE);
    }

    public void RefreshPosition()
    {
        _transform.localPosition = GetLocalPosition(Coords);
    }

    protected virtual void RefreshGraphics()
    {
    }

    public void SetItemDestroyData(ItemDestroyData data)
    {
        _currentDestroyData = data;
    }

    /// <summary>
    /// The default reports the tile as damaged but not destroyed (last argument false). The three
    /// damage variants behave the same here and differ only in subclasses.
    /// </summary>
    public virtual void Damage(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, _currentDestroyData, false);
    }

    public virtual void DamageAsCenter(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, _currentDestroyData, false);
    }

    public virtual void DamageAsNearItem(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, _currentDestroyData, false);
    }

    /// <summary>
    /// A boxed item shields the cell behind it, so the back field takes no damage.
    /// </summary>
    public virtual bool IsCanDamageBackField()
    {
        return !IsBox();
    }

    protected virtual void ClearType()
    {
        _wreathObject = null;
    }

    public void SetAsBoxItem(Box box)
    {
        _boxObject = box;
        RefreshGraphics();
    }

    public Box GetBox()
    {
        return _boxObject;
    }

    public bool IsBox()
    {
        return _boxObject != null;
    }

    public void DamageBox(TilesDestroyer tilesDestroyer)
    {
        if (_boxObject != null)
        {
            _boxObject.Damage(tilesDestroyer);
        }
    }

    public bool IsWreathItem()
    {
        return _wreathObject != null;
    }

    public bool IsWreathBox()
    {
        // GetWreathBoxState dereferences the wreath, so the IsWreathItem check must come first. An
        // item counts as a wreath box while its wreath reports a state of 3 or lower for it.
        return IsWreathItem() && GetWreathBoxState() <= 3;
    }

    public Wreath GetWreath()
    {
        return _wreathObject;
    }

    public void SetAsWreathItem(Wreath wreath)
    {
        _wreathObject = wreath;
        RefreshGraphics();
    }

    public int GetWreathBoxState()
    {
        return _wreathObject.GetItemState(this);
    }

    public void DamageWreathBox()
    {
        if (_wreathObject != null)
        {
            _wreathObject.DamageWreathItem(this);
        }
    }

    public void SetAsYetiItem(Yeti yeti)
    {
        _yetiObject = yeti;
    }

    public bool IsYetiItem()
    {
        return _yetiObject != null;
    }

    /// <summary>
    /// IsYeti checks this item's own type, while IsYetiItem means that a Yeti object is attached to
    /// the item.
    /// </summary>
    public bool IsYeti()
    {
        return Type == ItemType.Yeti;
    }

    public void DamageYeti()
    {
        // Does nothing when no Yeti is attached.
        if (_yetiObject == null)
        {
            return;
        }
        _yetiObject.Damage(_currentDestroyer);
    }

    public Yeti GetYeti()
    {
        return _yetiObject;
    }
}
