/*
 * A non-selectable field item that counts collected items toward a target and can travel to a new
 * cell. MoveToTarget sets Coords at once, then Update steps the object at a fixed speed until it
 * is within one unit. It then calls RefreshPosition and fires the optional callback. The counter
 * text shows how many items are still needed, and the idle clip follows the spirit's color type.
 */
using UnityEngine;
using System;

public class Spirit : MovingItem
{
    public tk2dSpriteAnimator MainSpriteAnimator;
    public TextMeshController CountText;

    public float Speed = 160f;
    /// <summary>
    /// Number of items needed before Ready turns true.
    /// </summary>
    public int Amount = 5;

    private Fish _item;
    private Vector3 _target;
    private bool _isMoving;
    private Action<Spirit> _callback;
    private int _count;

    public int Count
    {
        get
        {
            return _count;
        }
    }

    public bool Ready
    {
        get
        {
            return _count >= Amount;
        }
    }

    public override void Init(ItemCoords coords, Transform parent, ItemType type, FieldController fieldController)
    {
        base.Init(coords, parent, type, fieldController);
    }

    protected override void Start()
    {
        base.Start();
        RefreshCounter();
        RefreshGraphics();
    }

    public void MoveToTarget(ItemCoords coords, Action<Spirit> callback = null)
    {
        // Coords change before the move starts, so field code sees the new cell while the spirit
        // is still travelling.
        this.Coords = coords;
        _target = BaseItem.GetLocalPosition(Coords);
        _isMoving = true;
        _callback = callback;
    }

    protected override void Update()
    {
        base.Update();
        // Runs beside the base class's own movement, which acts only after a Move call.
        MoveUpdate();
    }

    private void MoveUpdate()
    {
        if (_isMoving)
        {
            Vector3 offset = _target - _transform.localPosition;
            float distance = offset.magnitude;
            // Within one unit, the move counts as done.
            if (distance > 1f)
            {
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _target, Time.deltaTime * Speed);
            }
            else
            {
                RefreshPosition();
                _isMoving = false;
                if (_callback != null)
                {
                    _callback(this);
                }
            }
        }
    }

    public bool IsMoving()
    {
        return _isMoving;
    }

    protected override void RefreshGraphics()
    {
        base.RefreshGraphics();

        // Types not listed leave the animator unchanged.
        switch (Type)
        {
            case ItemType.SpiritBlue:
                MainSpriteAnimator.Play("SpiritBlueIdle");
                break;
            case ItemType.SpiritColored:
                MainSpriteAnimator.Play("CasperIdle");
                break;
            case ItemType.SpiritGreen:
                MainSpriteAnimator.Play("SpiritGreenIdle");
                break;
            case ItemType.SpiritPurple:
                MainSpriteAnimator.Play("SpiritPurpleIdle");
                break;
            case ItemType.SpiritRed:
                MainSpriteAnimator.Play("SpiritRedIdle");
                break;
            case ItemType.SpiritYellow:
                MainSpriteAnimator.Play("SpiritYellowIdle");
                break;
            case ItemType.SpiritOrange:
                MainSpriteAnimator.Play("SpiritOrangeIdle");
                break;
        }
    }

    protected override bool IsCanSelect()
    {
        // This blocks only ordinary selection; bonus mode uses IsCanSelectByBonus, which ignores
        // this override.
        return false;
    }

    public void TakeItem()
    {
        _count++;
        RefreshCounter();
    }

    public void RefreshCounter()
    {
        if (CountText != null)
        {
            // Example: with Amount 5, two TakeItem calls show 3; taking more than Amount shows
            // negative numbers.
            CountText.Text = (Amount - _count).ToString();
            CountText.Commit();
        }
    }
}
