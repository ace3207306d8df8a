/*
 * Implements a boss item. When hit directly or as a neighbour, it notifies the field controller,
 * switches to its stunned sprite and star animation, and then reports the tile through the base
 * class. MoveToTarget starts a per-frame move toward a grid cell. The move ends by snapping the
 * boss to that cell and invoking the callback.
 */
using System;
using UnityEngine;

public class Boss : BaseItem
{
    public Animator StarsAnimator;

    private Vector3 _target;
    private bool _isMoving;
    private Action _callback;

    private Vector3 _dir;
    private float _timer;

    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        MyFieldController.OnBossDamaged();
        Stun(true);
        base.DamageAsNearItem(destroyer);
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        MyFieldController.OnBossDamaged();
        Stun(true);
        base.Damage(destroyer);
    }

    public void Stun(bool stunned)
    {
        if (stunned)
        {
            MainSprite.SetSprite("boss_stun");
            StarsAnimator.SetBool("active", true);
        }
        else
        {
            MainSprite.SetSprite("boss");
            StarsAnimator.SetBool("active", false);
        }
    }

    public void MoveToTarget(ItemCoords coords, Action callback)
    {
        _target = GetLocalPosition(coords);
        _isMoving = true;
        _callback = callback;
        // The move starts heading upward, and MoveUpdate then turns this direction gradually
        // toward the target.
        _dir = Vector3.up;
    }

    protected override void Update()
    {
        base.Update();
        MoveUpdate();
    }

    private void MoveUpdate()
    {
        if (_isMoving)
        {
            Vector3 dir = _target - _transform.localPosition;
            float length = dir.magnitude;

            // Within 10 units of the target, the move finishes and the boss snaps to its exact
            // cell.
            if (length > 10.0f)
            {
                // While 64 or more units away and under one second into the move, the boss steers
                // along a curve that turns at 5 per second; otherwise it goes straight. Speed is
                // ITEM_SPEED times (1 + _timer), so at 0.5 s it is 1.5 times ITEM_SPEED.
                if (length >= 64.0f && _timer < 1.0f)
                {
                    _dir = Vector3.MoveTowards(_dir, dir.normalized, Time.deltaTime*5.0f);

                    _transform.localPosition += _dir*Time.deltaTime*Constants.ITEM_SPEED*(1.0f + _timer);
                    _timer += Time.deltaTime;
                }
                else
                {
                    _transform.localPosition = Vector3.MoveTowards(_transform.localPosition,
                    _target,
                    Time.deltaTime*Constants.ITEM_SPEED*(1.0f + _timer));
                }
            }
            else
            {
                RefreshPosition();
                _isMoving = false;
                // Invoked without a null check, so every MoveToTarget call needs a non-null
                // callback.
                _callback();
                // Resetting the timer makes the next move start at base speed.
                _timer = 0.0f;
            }
        }
    }
}
