/*
 * A field piece that rides on a Fish. It links itself to the fish through SetAsYetiItem and
 * unlinks before changing or losing it. It travels either by sliding toward a target in MoveUpdate
 * or by a jump. The jump clip sets _waitForStartJump, which suspends base.Update and the slide
 * until the clip's callback clears it. On arrival a landing clip plays, and its callback resets
 * idle timing, refreshes graphics and runs the stored callback. Between moves an idle clip replays
 * after random delays, and a scale pulse plays when the piece reappears from a box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Yeti : MovingItem
{
    public float Speed = 25f;
    public tk2dSpriteAnimator MainSpriteAnimator;
    public float MinIdleAnimationDelay = 2f;
    public float MaxIdleAnimationDelay = 5f;
    public bool AlphaYeti;
    [HideInInspector]
    public bool FromHome;

    private const float SCALE_ANIMATION_SPEED = 5f;
    private const float SCALE_ANIMATION_DOWN = 0.5f;
    private const float SCALE_ANIMATION_UP = 1f;
    /// <summary>
    /// Current uniform scale of the pulse target, kept between SCALE_ANIMATION_DOWN and
    /// SCALE_ANIMATION_UP.
    /// </summary>
    private float _scaledValue = 1f;

    private Fish _item;
    private Vector3 _target;
    private bool _isMoving;
    /// <summary>
    /// Run by the landing clip's callback; set by MoveToTarget, and by JumpToTarget only when the
    /// jump actually plays.
    /// </summary>
    private Action _callback;
    private float _idleTimeDelay;
    /// <summary>
    /// Seconds since the idle timer was last reset; negative while an idle clip plays, which stops
    /// the counting.
    /// </summary>
    private float _idleTime;
    /// <summary>
    /// True from jump start until the landing clip ends; idle clips are held off meanwhile.
    /// </summary>
    private bool _isJumped;
    private Vector3 _startLocalPosition;
    /// <summary>
    /// 0 means no pulse, 1 means shrinking toward SCALE_ANIMATION_DOWN, and 2 means growing toward
    /// SCALE_ANIMATION_UP.
    /// </summary>
    private int _scaleState;
    private Transform _scaleTargetTransform;
    /// <summary>
    /// While true, base.Update and MoveUpdate are skipped, which holds the piece in place during
    /// the jump's wind-up.
    /// </summary>
    private bool _waitForStartJump;

    private void Start()
    {
        base.Start();
        _startLocalPosition = MainSprite.transform.localPosition;
        Refresh();
        // The first idle clip comes after a random delay between 0 and MinIdleAnimationDelay (up
        // to 2 s by default); later delays use the Min to Max range.
        _idleTimeDelay = Random.Range(0f, MinIdleAnimationDelay);
        _idleTime = 0f;
        _waitForStartJump = false;
    }
    
    void OnEnable()
    {
        // The completion handler is attached only while enabled; it re-arms the idle timer after
        // each idle clip.
        MainSpriteAnimator.AnimationCompleted = OnAnimationCompleted;
    }
    void OnDisable()
    {
        MainSpriteAnimator.AnimationCompleted = null;
    }

    public void SetItem(Fish item, bool jump = true, Action callback = null)
    {
        // The previous fish is unlinked first so it no longer points at this piece; passing null
        // just clears the link. The callback runs at once, and only when a fish is given.
        if (_item != null)
        {
            _item.SetAsYetiItem(null);
        }
    
        if(item != null)
        {
            _item = item;
            _item.SetAsYetiItem(this);

            if (callback != null)
            {
                callback();
            }
        }

        _item = item;
    }

    public void JumpToItem(Fish item, bool jump = true, Action callback = null)
    {
        if(_item != null)
        {
            _item.SetAsYetiItem(null);
        }

        if (item != null)
        {
            _item = item;
            _item.SetAsYetiItem(this);

            // The new fish is linked before the jump, so IsCanMove inside JumpToTarget checks the
            // destination fish; the callback is not run when item is null.
            JumpToTarget(_item.Coords, callback);
        }

        _item = item;
    }
    
    public override void Damage(TilesDestroyer destroyer)
    {
        // The fish is unlinked before the piece leaves the field; then the field and task
        // controller are told, and the GameObject is destroyed.
        if (_item != null)
        {
            _item.SetAsYetiItem(null);
            _item = null;
        }

        MyFieldController.RemoveYeti(this);
        MyFieldController.TaskController.ReportYetiItemDamaged(this);
        Remove();
    }

    public void Remove()
    {
        Destroy();
    }
    
    public void Destroy()
    {
        // This resolves to Unity's static Object.Destroy overload, not back to this method, so it
        // does not recurse.
        Destroy(this.gameObject);
    }
    
    public void MoveToTarget(ItemCoords coords, Action callback = null)
    {
        // Only sets up a slide; MoveUpdate does the travel on later frames.
        Coords = coords;
        _target = GetLocalPosition(Coords);
        _isMoving = true;
        _callback = callback;
    }
    
    /// <summary>
    /// When the piece is boxed or under a wreath it does not jump, and the callback passed in runs
    /// at once.
    /// </summary>
    public void JumpToTarget(ItemCoords coords, Action callback = null)
    {
        // Coords and _target update even when the jump is skipped, so the piece takes the new cell
        // either way.
        Coords = coords;
        _target = GetLocalPosition(Coords);
        _isMoving = false;

        if (IsCanMove())
        {
            _callback = callback;
            PlayJumpAnimation();
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    protected override void Update()
    {
        // Idle timing runs while not jumped, and the scale pulse runs every frame, even during the
        // wind-up.
        if (!_waitForStartJump)
        {
            base.Update();
            MoveUpdate();
        }
        
        if (!_isJumped)
        {
            UpdateIdle();
        }
        
        ScaleAnimationUpdate();
    }

    private void UpdateIdle()
    {
        // Once the delay passes, _idleTime goes to -1 so the clip starts only once;
        // OnAnimationCompleted or a landing sets it back to 0.
        if (_idleTime >= 0f)
        {
            _idleTime += Time.deltaTime;
            
            if (_idleTime >= _idleTimeDelay)
            {
                _idleTime = -1f;
                PlayIdleAnimation();
            }
        }
    }

    private void MoveUpdate()
    {
        if (_isMoving)
        {
            Vector3 direction = _target - _transform.localPosition;
            float distance = direction.magnitude;

            // Moves at most Speed units per second; at the default 25 and 60 frames per second
            // that is about 0.42 units a frame. Within 1 unit the slide ends and the landing clip
            // starts.
            if (distance > 1f)
            {
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _target,
                    Time.deltaTime * Speed);
            }
            else
            {
                RefreshPosition();
                _isMoving = false;
                LandingAnimation();
            }
        }
    }

    public bool IsMoving()
    {
        return _isMoving;
    }
    
    public bool IsYetiInBox()
    {
        return _item != null && _item.IsBox();
    }

    public bool IsYetiUnderWreath()
    {
        return _item != null && _item.IsWreathBox();
    }

    public bool IsCanMove()
    {
        // A boxed or wreathed fish under the piece blocks jumping; with no fish the piece can
        // move.
        return !IsYetiInBox() && !IsYetiUnderWreath();
    }

    protected override void RefreshGraphics()
    {
        base.RefreshGraphics();

        if (MainSprite == null)
        {
            return;
        }

        // The piece is hidden while its fish is a box and shown otherwise; with no fish its active
        // state is left as is.
        if (_item != null)
        {
            if (_item.IsBox())
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
            }
            
        }
        
        // Starting the clip and then pausing at frame 0 leaves the first idle frame on screen
        // without animating.
        PlayIdleAnimation();
        MainSpriteAnimator.Pause();
        MainSpriteAnimator.SetFrame(0);
    }

    public void Refresh()
    {
        RefreshGraphics();
    }
    
    private void PlayIdleAnimation()
    {
        MainSpriteAnimator.Play(AlphaYeti ? "YetiAlphaIdle" : "YetiIdle");
        MainSpriteAnimator.Resume();
    }
    
    public void PlayJumpAnimation()
    {
        _isJumped = true;
        _waitForStartJump = true;
        // The 0.375 s clip releases the wind-up at 0.33 s, so movement starts about 0.045 s before
        // the clip stops.
        PlayAnimation(AlphaYeti ? "YetiAlphaJump" : "YetiJump", 0.375f, 0.33f, 
            () =>
            {
                _waitForStartJump = false;
            }
        );
    }

    private void LandingAnimation()
    {
        PlayAnimation(AlphaYeti ? "YetiAlphaLanding" : "YetiLanding", 0.29f,
            () =>
            {
                _idleTime = 0f;
                _isJumped = false;
                Refresh();
                if (_callback != null)
                {
                    _callback();
                }
            }
        );
    }
    
    void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (clip.name == "YetiIdle" || clip.name == "YetiAlphaIdle")
        {
            _idleTimeDelay = Random.Range(MinIdleAnimationDelay, MaxIdleAnimationDelay);
            _idleTime = 0f;
        }
    }

    private void PlayAnimation(string clipName, float time, Action callback)
    {
        StartCoroutine(PlayClip(clipName, time, time, callback));
    }
    
    private void PlayAnimation(string clipName, float time, float callbackTime, Action callback)
    {
        StartCoroutine(PlayClip(clipName, time, callbackTime, callback));
    }
    
    IEnumerator PlayClip(string clipName, float time, float callbackTime, Action callback)
    {
        // With no animator the callback still runs at once, so the landing and jump chains do not
        // stall.
        if (MainSpriteAnimator == null)
        {
            if (callback != null)
            {
                callback();
            }
            yield break;
        }
        
        MainSpriteAnimator.Play(clipName);
        if (MainSpriteAnimator.Paused)
        {
            MainSpriteAnimator.Resume();
        }
        
        // The callback and the stop are ordered by which time comes first. The jump (0.375, 0.33)
        // waits 0.33 s, calls back, waits 0.045 s and stops; the landing (0.29, 0.29) waits 0.29
        // s, stops, then calls back.
        if (callbackTime < time)
        {
            yield return new WaitForSeconds(callbackTime);
            if (callback != null)
            {
                callback();
            }
            yield return new WaitForSeconds(time - callbackTime);
            MainSpriteAnimator.Stop();
        }
        else if (callbackTime > time)
        {
            yield return new WaitForSeconds(time);
            MainSpriteAnimator.Stop();
            yield return new WaitForSeconds(callbackTime - time);
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            yield return new WaitForSeconds(time);
            MainSpriteAnimator.Stop();
            
            if (callback != null)
            {
                callback();
            }
        }

        yield return null;
    }

    public void ShowFromBox()
    {
        gameObject.SetActive(true);
        // Starts at half size and grows back to full at 5 per second, which takes about 0.1 s.
        StartScaleDownAnimation(MainSprite.transform);
    }

    private void StartScaleDownAnimation(Transform target)
    {
        if (target != null)
        {
            _scaleTargetTransform = target;
            _scaledValue = SCALE_ANIMATION_DOWN;
            Vector3 scale = _scaleTargetTransform.localScale;
            scale.x = _scaledValue;
            scale.y = _scaledValue;
            scale.z = _scaledValue;
            _scaleTargetTransform.localScale = scale;

            _scaleState = 2;
        }
    }
    
    private void StartScaleUpAnimation(Transform target)
    {
        if (target != null)
        {
            _scaleTargetTransform = target;
            _scaledValue = SCALE_ANIMATION_UP;
            Vector3 scale = _scaleTargetTransform.localScale;
            scale.x = _scaledValue;
            scale.y = _scaledValue;
            scale.z = _scaledValue;
            _scaleTargetTransform.localScale = scale;

            // Shrinks from 1 to 0.5, then state 2 grows back to 1: a pulse of about 0.2 s.
            _scaleState = 1;
        }
    }

    private void ScaleAnimationUpdate()
    {
        if (_scaleState > 0)
        {
            if (_scaleTargetTransform != null)
            {
                if (_scaleState == 1)
                {
                    _scaledValue -= SCALE_ANIMATION_SPEED * Time.deltaTime;
                    if (_scaledValue < SCALE_ANIMATION_DOWN)
                    {
                        _scaledValue = SCALE_ANIMATION_DOWN;
                    }
                    
                    // Clamping to the constant first makes this exact float comparison reliable
                    // for ending the phase.
                    if (_scaledValue == SCALE_ANIMATION_DOWN)
                    {
                        _scaleState = 2;
                    }
                }
                else if (_scaleState == 2)
                {
                    _scaledValue += SCALE_ANIMATION_SPEED * Time.deltaTime;
                    if (_scaledValue > SCALE_ANIMATION_UP)
                    {
                        _scaledValue = SCALE_ANIMATION_UP;
                    }
                    
                    if (_scaledValue == SCALE_ANIMATION_UP)
                    {
                        _scaleState = 0;
                    }
                }

                Vector3 scale = _scaleTargetTransform.localScale;
                scale.x = _scaledValue;
                scale.y = _scaledValue;
                scale.z = _scaledValue;
                _scaleTargetTransform.localScale = scale;
            }
        }
    }
    
    public List<ItemCoords> GetAllPossibleMoves()
    {
        // Builds a new list on each call with the eight neighbouring offsets, straight and
        // diagonal, so callers may change it.
        List<ItemCoords> list = new List<ItemCoords>
        {
            new ItemCoords(1, 0),
            new ItemCoords(-1, 0),
            new ItemCoords(0, 1),
            new ItemCoords(0, -1),
            new ItemCoords(1, 1),
            new ItemCoords(-1, 1),
            new ItemCoords(1, -1),
            new ItemCoords(-1, -1)
        };
        return list;
    }
    
    public bool CanStepOn(BaseItem item)
    {
        //можно ли наступить на предмет
        if (item is Fish)
        {
            Fish fish = item as Fish;
            //если он не существует   либо  там Йети    либо там обертка  либо бриллиант    либо ящик   либо в аквариуме   то нельзя шагнуть
            return (fish != null && !fish.IsYetiItem()
                                 && !fish.IsWreathBox() && !fish.IsDiamond()
                                 && !fish.IsBox() && !fish.IsInAquarium() && !fish.IsBirdToy());
        }

        // Anything that is not a Fish, including null, cannot be stepped on.
        return false;
    }

    protected override void OnMoveFinished(MoveInfo moveInfo)
    {
        // The landing clip starts before the base handling; its callback runs 0.29 s later with
        // whatever _callback is then stored.
        LandingAnimation();
        base.OnMoveFinished(moveInfo);
    }
}
