/*
 * Implements an elf item that cannot be selected and handles every kind of damage by starting
 * PerformDamage as a coroutine. A hit goes first to a covering wreath or box. Otherwise the elf
 * records a pending move up, and if the field controller says its cell is on top, it reports to
 * the task controller and destroys itself. MoveUpStart and PlaySpawnAnimation hide the static
 * sprite and play the animator instead. The animator's event and completion callbacks invoke any
 * registered drop-down and on-top callbacks and restore the sprite.
 */
using UnityEngine;
using System;
using System.Collections;

public class Elf : MovingItem
{

    public tk2dSpriteAnimator Animator;

    private bool _needMoveUp;
    private bool _moveUp;
    private bool _onTop;

    /// <summary>
    /// Pending moves up. Each unboxed hit adds one, MoveUpStart uses one and DontMove clears them
    /// all.
    /// </summary>
    private int _upCount;

    private Action<Elf> _callbackOnTop;
    private Action<Elf> _callbackDropDown;

    private bool _isSpawn;

    /// <summary>
    /// Guard so that hits arriving within 0.1 s of each other report the tile but apply no damage.
    /// </summary>
    private bool _canDamage = true;

    public bool OnTop
    {
        get { return _onTop; }
    }

    private void Start()
    {
    }

    protected void OnEnable()
    {
        if (Animator != null)
        {
            Animator.AnimationCompleted = OnAnimationCompleted;
            Animator.AnimationEventTriggered = OnAnimationTrigger;
        }
    }

    protected override bool IsCanSelect()
    {
        return false;
    }

    private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        _moveUp = false;
        if (_callbackOnTop != null)
        {
            _callbackOnTop(this);
        }
        MainSprite.gameObject.SetActive(true);
        Animator.gameObject.SetActive(false);

        // An elf that was on row 0 is placed one row above the field (J = -1) before its position
        // is reset.
        if (OnTop)
        {
            Coords.J = -1;
        }

        transform.localPosition = GetLocalPosition(Coords);

        if (_isSpawn)
        {            
            _isSpawn = false;
        }
    }

    private void OnAnimationTrigger(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int currentFrame)
    {
        if (_callbackDropDown != null)
        {
            _callbackDropDown(this);
        }
    }

    public void MoveUpStart()
    {
        _upCount--;
        _needMoveUp = false;
        if (Animator != null)
        {
            _moveUp = true;
            Animator.gameObject.SetActive(true);
            Animator.Play();
            if (Animator.Paused)
            {
                Animator.Resume();
            }
            MainSprite.gameObject.SetActive(false); 
        }
    }

    public void PlaySpawnAnimation()
    {
        _isSpawn = true;
        
        // Starts one cell below its grid position, and the clip then plays with the static sprite
        // hidden.
        transform.localPosition -=new Vector3(0.0F, Constants.CELL_SIZE, 0.0F);
        if (Animator != null)
        {
            _moveUp = true;
            Animator.gameObject.SetActive(true);
            Animator.Play();
            if (Animator.Paused)
            {
                Animator.Resume();
            }
            MainSprite.gameObject.SetActive(false);
        }
    }

    private void NeedToMoveUp()
    {
        _upCount++;
        // A visual move up is flagged only for rows 0 and below, and _onTop is true only on row 0.
        if (Coords.J >= 0)
        {
            _needMoveUp = true;
        }
        if (Coords.J == 0)
        {
            _onTop = true; 
        }
        else
        {
            _onTop = false;
        }
    }

    bool IsMovingUp()
    {
        return _moveUp;
    }

    public void DontMove()
    {
        _upCount = 0;
    }

    public bool IsNeedToMoveUp()
    {
        return _upCount > 0;
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage());
    }

    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage());
    }

    public override void DamageAsCenter(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage());
    }

    private IEnumerator PerformDamage()
    {
        // Hits that arrive while the guard is down still reach the report below, so only the
        // damage itself is skipped.
        if (_canDamage)
        {
            _canDamage = false;
            if (IsWreathBox())
            {
                DamageWreathBox();
            }
            else if (IsBox())
            {
                DamageBox(_currentDestroyer);
            }
            else
            {
                NeedToMoveUp();
                if (MyFieldController.IsOnTop(Coords))
                {
                    MyFieldController.TaskController.ReportElfItemDamaged(this);

                    Destroy();
                }
                RefreshGraphics();
            }
        }
        // The final flag is true only when the elf is on row 0.
        _currentDestroyer.OnSingleTileDamaged(this, _currentDestroyData, Coords.J == 0);
        yield return new WaitForSeconds(0.1F);
        _canDamage = true;
    }

    protected override void RefreshGraphics()
    {
        base.RefreshGraphics();
        // While boxed, both the animator and the static sprite are hidden.
        if (IsBox())
        {
            Animator.gameObject.SetActive(false);
            MainSprite.gameObject.SetActive(false);
        }
        else
        {
            MainSprite.gameObject.SetActive(true);
        }
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

}
