/*
 * Base class for field items that glide to a cell and for the short scale effect played when two
 * items swap. Move records the target and the controller. Each Update, MoveUpdate steps toward the
 * target with rising speed and, on arrival, calls OnMoveFinished, which notifies the controller.
 * Deactivate and Activate park an item inactive under a given parent and bring it back with its
 * type cleared.
 */
using UnityEngine;

public class MovingItem : SelectableItem
{
    protected Vector3 _localPosTarget;
    private bool _isNeedMove;
    private ItemsMoveController _currentController;
    protected bool _destroyReported;
    private float _additionalSpeed;
    private Vector3 _guiTarget;
    private bool _isNeedMoveGUI;
    /// <summary>
    /// Set only by the MoveInfo overload of Move. The coordinate overload leaves it as it was, so
    /// OnMoveFinished gets the last stored info, or null if none was stored.
    /// </summary>
    private MoveInfo _moveInfo;
    private bool _isSwapAnimation;
    private bool _isFirstItem;
    private bool _isFirstStage;
    /// <summary>
    /// Scale change per second for the swap effect.
    /// </summary>
    private float SCALE_SPEED = 2f;

    public MovingItem()
        : base()
    {
    }

    protected override void Start()
    {
        base.Start();
    }

    public virtual void Move(MoveInfo moveInfo, ItemsMoveController currentController)
    {
        _moveInfo = moveInfo;
        Move(moveInfo.Position, currentController);
    }

    public virtual void Move(ItemCoords target, ItemsMoveController currentController)
    {
        _localPosTarget = BaseItem.GetLocalPosition(target);
        _isNeedMove = true;
        _currentController = currentController;
    }

    protected virtual void Update()
    {
        MoveUpdate();
        SwapAnimationUpdate();
    }

    private void MoveUpdate()
    {
        if (_isNeedMove)
        {
            float distance = (_transform.localPosition - _localPosTarget).magnitude;
            // MoveTowards never overshoots, so the distance reaches exactly 0 and the finish runs
            // on the frame after arrival.
            if (distance > 0)
            {
                // The speed factor starts at 0.5, and _additionalSpeed grows by 3 per second while
                // below 1. Example: after 0.2 seconds the factor is 0.5 + 0.6 = 1.1; it levels out
                // near 1.5 about a third of a second in.
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _localPosTarget, Time.deltaTime * Constants.ITEM_SPEED * (0.5f + _additionalSpeed));
                if (_additionalSpeed < 1)
                {
                    _additionalSpeed += Time.deltaTime * 3;
                }
            }
            else
            {
                _isNeedMove = false;
                OnMoveFinished(_moveInfo);
            }
        }
    }

    public void StartSwapAnimation(bool isFirst)
    {
        _isSwapAnimation = true;
        _isFirstItem = isFirst;
        _isFirstStage = true;
    }

    private void SwapAnimationUpdate()
    {
        if (_isSwapAnimation)
        {
            // The first item grows to 1.1 and back to 1; the other item shrinks to 0.9 and back,
            // pushed to z 1 so it draws behind, and returns to z 0 at the end.
            if (_isFirstItem)
            {
                if (_isFirstStage)
                {
                    // The stage flips only on the frame after crossing the threshold, so the scale
                    // can end slightly past 1.1 or 0.9; the final step snaps it to exactly 1.
                    if (this.MainSprite.scale.x < 1.1f)
                    {
                        MainSprite.scale += new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED, 0);
                    }
                    else
                    {
                        _isFirstStage = false;
                    }
                }
                else
                {
                    if (MainSprite.scale.x > 1)
                    {
                        MainSprite.scale -= new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED, 0);
                    }
                    else
                    {
                        MainSprite.scale = new Vector3(1, 1, 0);
                        _isSwapAnimation = false;
                    }
                }
            }
            else
            {
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 1);
                if (_isFirstStage)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 1);
                    if (MainSprite.scale.x > 0.9f)
                    {
                        MainSprite.scale -= new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED, 0);
                    }
                    else
                    {
                        _isFirstStage = false;
                    }
                }
                else
                {
                    if (MainSprite.scale.x < 1)
                    {
                        MainSprite.scale += new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED, 0);
                    }
                    else
                    {
                        MainSprite.scale = new Vector3(1, 1, 0);
                        _isSwapAnimation = false;
                        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
                    }
                }
            }
        }
    }

    protected virtual void OnMoveFinished(MoveInfo moveInfo)
    {
        // Speed is reset only here, so the next move starts slow again.
        _additionalSpeed = 0.0f;
        // _currentController comes from the last Move call and must be set before any move
        // finishes.
        _currentController.OnItemMoveFinihed(moveInfo);
    }

    public void Deactivate(Transform parent)
    {
        // Called before _transform is used below.
        GetTransform();

        _transform.parent = parent;
        _transform.position = Vector3.zero;
        this.gameObject.SetActive(false);
        // Resetting the report flag and color lets the item be reused after Activate.
        _destroyReported = false;
        this.MainSprite.color = Color.white;
    }

    public void Activate()
    {
        this.gameObject.SetActive(true);
        ClearType();
    }

    protected override void ClearType()
    {
        base.ClearType();
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        //do nothing
    }
}
