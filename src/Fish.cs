/*
 * Runs one board tile on top of MovingItem: it draws a coloured tile or its super-piece look,
 * plays small per-frame jump and squash-and-stretch animations, and carries overlay states
 * (package, aquarium levels, conch, oil, echinus countdown, bird, spirit). Each damage entry point
 * stores the destroyer and starts a coroutine. The coroutine takes the first matching overlay
 * branch, reports to the field's task controller, plays effects, waits, and then tells the
 * destroyer whether the tile should be destroyed. Update drives the animations from flags set by
 * StartJumpAnim, Move and OnMoveFinished. RefreshGraphics rebuilds the visuals from Type and
 * _superType and is rerun after most state changes.
 */
using System.Collections;
using UnityEngine;

public class Fish : MovingItem
{
    /// <summary>
    /// Height of the jump peak in local units. It is also the divisor of the upward jump speed, so
    /// the rise runs at ITEM_SPEED / 10 per second.
    /// </summary>
    private const float MAX_JUMP = 10f;
    /// <summary>
    /// Scale units per second for the pre- and post-move stretch; going from 1 to 1.2 therefore
    /// takes 0.2 / 5 = 0.04 s.
    /// </summary>
    private const float SCALE_SPEED = 5f;

    /// <summary>
    /// Simple means a plain tile; ClearType resets the field to Simple, and RefreshGraphics picks
    /// the overlay from it.
    /// </summary>
    [SerializeField]
    public FigureType _superType;
    /// <summary>
    /// Overlay animator, hidden by Start and shown only while AdditionalTileAnimatorPlayClip is
    /// running a clip.
    /// </summary>
    public tk2dSpriteAnimator AdditionalTileAnimator;
    /// <summary>
    /// Shows the diamond, colour-bomb, charged-cross and bird animations; RefreshGraphics hides it
    /// and resets its rotation and position before choosing what to show.
    /// </summary>
    public tk2dSpriteAnimator SpriteSuperIndicator;
    public GameObject SpriteSuperLightIndicator;
    public GameObject Package;
    public GameObject AquariumGraphics1;
    public GameObject AquariumGraphics2;
    public GameObject ConchGraphics;
    public GameObject OilGraphics;
    public TextMesh EchinusText;
    public TextMesh EchinusTextShadow;

    private bool _isInPackage;
    /// <summary>
    /// 0 means no aquarium; 1 and 2 or more pick AquariumGraphics1 or AquariumGraphics2, and each
    /// aquarium hit lowers it by one.
    /// </summary>
    private int _aquariumLevel;
    private bool _isInConch;
    private bool _isInOil;
    private bool _isJumpAnimationPlayed;
    private bool _isMoveDown;
    private Vector3 _maxJumpPos;
    private Vector3 _defaultJumpPosition;
    private bool _isPreMoveAnimationPlayed;
    private bool _isPostMoveAnimationPlayed;
    private bool _isPostIncrease;
    private bool _isPostDecrease;
    private bool _requiresScaleAnimation;
    /// <summary>
    /// Score modifiers that are passed to ReportTileDestroyed once and then reset by
    /// ClearPointsModifiers.
    /// </summary>
    private int _superPoints;
    private bool _simplePoints;
    /// <summary>
    /// Set to 3 when the tile becomes a Cross; DamageCrossBomb lowers it and stops at 0, and
    /// IsCrossBomb needs it above 0.
    /// </summary>
    private int _crossBombState;
    private Vector3 _crossBombScale;
    /// <summary>
    /// One-shot flag from OnceKeepAlive. The next PerformDamage keeps the sprite visible, reports
    /// destroy as false, and then clears the flag.
    /// </summary>
    private bool _keepAlive;
    private bool _birdEscaped;
    /// <summary>
    /// Bird jump callbacks are stored here because the tk2d animator events only pass the animator
    /// and clip back.
    /// </summary>
    private System.Action<Fish> _onBirdJump;
    private System.Action<Fish> _onBirdLanded;
    private System.Action<Fish> _onSuperSpawnAnimationFinished;
    private Spirit _spirit;
    /// <summary>
    /// -1 means no echinus; the counter text shows only while the value is above 0.
    /// </summary>
    private int _echinusSteps = -1;

    protected override void Start()
    {
        // The overlay animator is hidden on start so it stays invisible until a clip is played on
        // it.
        base.Start();
        if (AdditionalTileAnimator != null)
        {
            if (AdditionalTileAnimator.gameObject.activeSelf)
            {
                AdditionalTileAnimator.gameObject.SetActive(false);
            }
        }
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        // The destroyer is stored in a field and read again when the coroutine ends after its
        // waits, so a later damage call made before then replaces the destroyer that gets the
        // report.
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage(false));
    }

    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformNearDamage());
    }

    public override void DamageAsCenter(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage(true));
    }

    /// <summary>
    /// Sets the super type, plays a ready sound and refreshes the look, either at once or after the
    /// ChangeSuperTile clip. SuperLong also turns the item into RunFish, and Cross arms three
    /// charges. The callback runs at most once. With immediatly set, it runs before the refresh. On
    /// the animated path, it runs after the clip hides at 0.208 s. When the type is Simple, it is
    /// not invoked at all.
    /// </summary>
    public void ChangeSuperType(FigureType type, bool immediatly = false, System.Action<Fish> onSuperSpawnAnimationFinished = null)
    {
        FigureType oldType = _superType;
        _superType = type;

        if (type == FigureType.SuperLong)
        {
            Type = ItemType.RunFish;
            MyFieldController.SoundController.PlaySound(SoundType.game_bomb_snowflake_ready);
        }
        else
        {
            MyFieldController.SoundController.PlaySound(SoundType.game_bomb_ready);
            if (type == FigureType.Cross)
            {
                // Three charges; each DamageCrossBomb call removes one.
                _crossBombState = 3;
            }
        }

        if (type != FigureType.Simple)
        {
            if (!immediatly)
            {
                // When the animator is missing or the type is unchanged, no clip plays: the look is
                // refreshed and onSuperSpawnAnimationFinished runs at once.
                if (AdditionalTileAnimator != null && oldType != type)
                {
                    // Clip time and callback time are both 0.208 s. AdditionalTileAnimatorPlayClip
                    // takes its second branch, so the animator is stopped and hidden before the
                    // refresh and callback run.
                    AdditionalTileAnimatorPlay("ChangeSuperTile", 0.208f, () =>
                    {
                        if (!immediatly)
                        {
                            RefreshGraphics();
                        }

                        if (onSuperSpawnAnimationFinished != null)
                        {
                            onSuperSpawnAnimationFinished(this);
                            onSuperSpawnAnimationFinished = null;
                        }
                    });
                }
                else
                {
                    RefreshGraphics();

                    if (onSuperSpawnAnimationFinished != null)
                    {
                        onSuperSpawnAnimationFinished(this);
                        onSuperSpawnAnimationFinished = null;
                    }
                }
            }
            else
            {
                // In the immediate path, the callback sees the tile before RefreshGraphics has
                // applied the new type.
                if (onSuperSpawnAnimationFinished != null)
                {
                    onSuperSpawnAnimationFinished(this);
                    onSuperSpawnAnimationFinished = null;
                }

                RefreshGraphics();
            }
        }
        else
        {
            RefreshGraphics();
        }
    }

    /// <summary>
    /// Overload in which the callback fires at the moment the clip is stopped and hidden.
    /// </summary>
    void AdditionalTileAnimatorPlay(string clipName, float time, System.Action callback = null)
    {
        StartCoroutine(AdditionalTileAnimatorPlayClip(clipName, time, time, callback));
    }

    void AdditionalTileAnimatorPlay(string clipName, float time, float callbackTime, System.Action callback = null)
    {
        StartCoroutine(AdditionalTileAnimatorPlayClip(clipName, time, callbackTime, callback));
    }

    /// <summary>
    /// Shows the overlay animator, plays the clip, and stops and hides it after time seconds. The
    /// callback fires at callbackTime, either partway through or after the hide. For example, time
    /// 0.5 and callbackTime 0.2 call back at 0.2 s and hide at 0.5 s; time 0.2 and callbackTime 0.5
    /// hide at 0.2 s and call back at 0.5 s. With no animator, the callback runs at once.
    /// </summary>
    IEnumerator AdditionalTileAnimatorPlayClip(string clipName, float time, float callbackTime, System.Action callback)
    {
        if (AdditionalTileAnimator == null)
        {
            if (callback != null)
            {
                callback();
            }
            yield break;
        }
        AdditionalTileAnimator.gameObject.SetActive(true);
        AdditionalTileAnimator.Play(clipName);
        // The animator may have been left paused, so it is resumed; otherwise the clip would not
        // advance.
        if (AdditionalTileAnimator.Paused)
        {
            AdditionalTileAnimator.Resume();
        }

        if (callbackTime < time)
        {
            yield return new WaitForSeconds(callbackTime);
            if (callback != null)
            {
                callback();
            }
            yield return new WaitForSeconds(time - callbackTime);
            AdditionalTileAnimator.Stop();
            AdditionalTileAnimator.gameObject.SetActive(false);
        }
        else
        {
            yield return new WaitForSeconds(time);
            AdditionalTileAnimator.Stop();
            AdditionalTileAnimator.gameObject.SetActive(false);
            // When both times are equal, this waits zero seconds and the callback follows the hide
            // straight away.
            yield return new WaitForSeconds(callbackTime - time);
            if (callback != null)
            {
                callback();
            }
        }
    }

    public FigureType GetSuperType()
    {
        return _superType;
    }

    public void ChangeType(ItemType type)
    {
        // Type is set first because RefreshGraphics picks the sprite from it.
        Type = type;
        RefreshGraphics();
    }

    protected override void Update()
    {
        base.Update();
        // Post-move runs before pre-move in each frame, and the jump only moves the graphics
        // transform, not the tile transform.
        JumpAnimUpdate();
        CrossBombAnimationUpdate();
        PostMoveAnimationUpdate();
        PreMoveAnimationUpdate();
    }

    /// <summary>
    /// While the jump flag is set, the graphics bounce between the rest position and MAX_JUMP above
    /// it. They rise at ITEM_SPEED / 10 and fall at ITEM_SPEED / 20, so the fall takes twice as
    /// long as the rise. Direction flips once within 1 unit of the goal, and the bounce repeats
    /// until StopJumpAnim.
    /// </summary>
    private void JumpAnimUpdate()
    {
        if (_isJumpAnimationPlayed)
        {
            if (_isMoveDown)
            {
                if ((MainGraphicsTransform.localPosition - _defaultJumpPosition).magnitude > 1f)
                {
                    MainGraphicsTransform.localPosition = Vector3.MoveTowards(MainGraphicsTransform.localPosition, _defaultJumpPosition, Time.deltaTime * Constants.ITEM_SPEED / 20.0f);
                }
                else
                {
                    _isMoveDown = false;
                }
            }
            else
            {
                if ((MainGraphicsTransform.localPosition - _maxJumpPos).magnitude > 1f)
                {
                    MainGraphicsTransform.localPosition = Vector3.MoveTowards(MainGraphicsTransform.localPosition, _maxJumpPos, Time.deltaTime * Constants.ITEM_SPEED / MAX_JUMP);
                }
                else
                {
                    _isMoveDown = true;
                }
            }
        }
    }

    /// <summary>
    /// Stretches the sprite vertically at SCALE_SPEED until y reaches 1.2, then clears its own
    /// flag. Move resets the scale to 1 beforehand, so the stretch starts from 1.
    /// </summary>
    private void PreMoveAnimationUpdate()
    {
        if (_isPreMoveAnimationPlayed)
        {
            if (MainSprite.scale.y < 1.2f)
            {
                MainSprite.scale += new Vector3(0f, Time.deltaTime * SCALE_SPEED, 0f);
            }
            else
            {
                _isPreMoveAnimationPlayed = false;
            }
        }
    }

    /// <summary>
    /// Runs in two phases after a long drop. First, y shrinks back to 1 while x widens to 1.2. Then
    /// both shrink to 1, and the scale is snapped to exactly one so frame-step overshoot does not
    /// stay. Starting from y 1.2 and x 1, each phase takes about 0.04 s.
    /// </summary>
    private void PostMoveAnimationUpdate()
    {
        if (_isPostMoveAnimationPlayed)
        {
            if (_isPostIncrease)
            {
                if (MainSprite.scale.y > 1f)
                {
                    MainSprite.scale -= new Vector3(0f, Time.deltaTime * SCALE_SPEED, 0f);
                }
                if (MainSprite.scale.x < 1.2f)
                {
                    MainSprite.scale += new Vector3(Time.deltaTime * SCALE_SPEED, 0, 0);
                }
                if (MainSprite.scale.y <= 1f)
                {
                    // Both axes must reach their goals before the switch. The decrease block below
                    // then runs in the same frame.
                    if (MainSprite.scale.x >= 1.2f)
                    {
                        _isPostIncrease = false;
                        _isPostDecrease = true;
                    }
                }
            }

            if (_isPostDecrease)
            {
                if (MainSprite.scale.y > 1f)
                {
                    MainSprite.scale -= new Vector3(0f, Time.deltaTime * SCALE_SPEED, 0f);
                }
                if (MainSprite.scale.x > 1f)
                {
                    MainSprite.scale -= new Vector3(Time.deltaTime * SCALE_SPEED, 0f, 0f);
                }

                if (MainSprite.scale.x <= 1f && MainSprite.scale.y <= 1f)
                {
                    MainSprite.scale = Vector3.one;
                    _isPostDecrease = false;
                    _isPostMoveAnimationPlayed = false;
                }
            }
        }
    }

    public void StartJumpAnim()
    {
        _isJumpAnimationPlayed = true;
        _isMoveDown = false;
        // The rest position is the graphics transform's local origin, so the peak is (0, 10, 0).
        _defaultJumpPosition = Vector3.zero;
        _maxJumpPos = _defaultJumpPosition + new Vector3(0f, MAX_JUMP, 0f);
    }

    public void StopJumpAnim()
    {
        if (_isJumpAnimationPlayed)
        {
            // The position is snapped back only if a jump was running, leaving any other offset
            // untouched.
            MainGraphicsTransform.localPosition = _defaultJumpPosition;
        }

        _isJumpAnimationPlayed = false;
    }

    public override void Move(ItemCoords target, ItemsMoveController currentController)
    {
        // The jump stops first so the graphics sit at rest before the move is set up.
        StopJumpAnim();
        base.Move(target, currentController);
        // Current minus target: y above 0 means the tile moves down, and |x| under 0.1 means the
        // move is straight. Only straight drops longer than one cell get the stretch animation.
        Vector3 deltaPos = _transform.localPosition - _localPosTarget;
        if (deltaPos.magnitude > Constants.CELL_SIZE && deltaPos.y > 0f && Mathf.Abs(deltaPos.x) < 0.1f)
        {
            _requiresScaleAnimation = true;
            _isPreMoveAnimationPlayed = true;
        }
        MainSprite.scale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Starts the post-move squash only if Move flagged this drop, and clears the flag so the next
    /// move starts fresh; other moves just end at normal scale.
    /// </summary>
    protected override void OnMoveFinished(MoveInfo moveInfo)
    {
        base.OnMoveFinished(moveInfo);
        if (_requiresScaleAnimation)
        {
            _isPostMoveAnimationPlayed = true;
            _isPostIncrease = true;
            _requiresScaleAnimation = false;
        }
        else
        {
            MainSprite.scale = Vector3.one;
        }
    }

    /// <summary>
    /// Returns the charged-cross idle clip for the six colours. The empty string for other types
    /// makes RefreshGraphics keep the plain sprite.
    /// </summary>
    private string GetCrossBombAnimationName(ItemType type)
    {
        switch (type)
        {
            case ItemType.BlueTile:
                return "ChargedBlue";
            case ItemType.GreenTile:
                return "ChargedGreen";
            case ItemType.PurpleTile:
                return "ChargedPurple";
            case ItemType.RedTile:
                return "ChargedRed";
            case ItemType.OrangeTile:
                return "ChargedOrange";
            case ItemType.YellowTile:
                return "ChargedYellow";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Rebuilds the tile's look from scratch. It updates the echinus text, resets the main sprite
    /// and both indicators, and hides the sprite and returns early for boxes, which also skips the
    /// aquarium refresh. It then sets the colour sprite and picks the overlay from the super type.
    /// </summary>
    protected override void RefreshGraphics()
    {
        base.RefreshGraphics();
        RefreshEchinusText();
        MainSprite.renderer.enabled = true;
        MainSprite.transform.rotation = Quaternion.identity;
        SpriteSuperIndicator.gameObject.SetActive(false);
        SpriteSuperIndicator.transform.rotation = Quaternion.identity;
        SpriteSuperIndicator.transform.localPosition = Vector3.zero;
        SpriteSuperLightIndicator.gameObject.SetActive(false);
        SpriteSuperLightIndicator.transform.rotation = Quaternion.identity;
        if (IsWreathBox() || IsBox())
        {
            MainSprite.renderer.enabled = false;
            return;
        }
        // This name is also reused for the charged-cross clip in the Cross case below.
        string birdAnimationName = string.Empty;
        switch (Type)
        {
            case ItemType.RedTile:
                MainSprite.SetSprite("red");

                if (_superType == FigureType.BirdToy)
                {
                    birdAnimationName = "BirdRed";
                }
                break;
            case ItemType.GreenTile:
                MainSprite.SetSprite("green");

                if (_superType == FigureType.BirdToy)
                {
                    birdAnimationName = "BirdGreen";
                }
                break;
            case ItemType.BlueTile:
                MainSprite.SetSprite("blue");
                if (_superType == FigureType.BirdToy)
                {
                    birdAnimationName = "BirdBlue";
                }
                break;
            case ItemType.YellowTile:
                MainSprite.SetSprite("yellow");

                if (_superType == FigureType.BirdToy)
                {
                    birdAnimationName = "BirdYellow";
                }
                break;
            case ItemType.PurpleTile:
                MainSprite.SetSprite("purple");

                if (_superType == FigureType.BirdToy)
                {
                    birdAnimationName = "BirdPurple";
                }
                break;
            case ItemType.OrangeTile:
                MainSprite.SetSprite("orange");
                if (_superType == FigureType.BirdToy)
                {
                    birdAnimationName = "BirdOrange";
                }
                break;
            case ItemType.Diamond:
                // A diamond is drawn only by the indicator's DiamondIdle clip, so the main sprite
                // is turned off.
                MainSprite.renderer.enabled = false;
                SpriteSuperIndicator.gameObject.SetActive(true);
                SpriteSuperIndicator.Play("DiamondIdle");
                break;
        }

        // Super types with no case here, such as DoubleCross and LongCross, add no overlay.
        switch (_superType)
        {
            case FigureType.LongHorizontal:
                SpriteSuperLightIndicator.gameObject.SetActive(true);
                break;
            case FigureType.LongVertical:
                SpriteSuperLightIndicator.gameObject.SetActive(true);
                // The vertical look is the horizontal light turned 90 degrees.
                SpriteSuperLightIndicator.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
                break;
            case FigureType.SuperLong:
                MainSprite.renderer.enabled = false;
                SpriteSuperIndicator.Play("ColorBombIdle");
                SpriteSuperIndicator.gameObject.SetActive(true);
                break;
            case FigureType.Simple:
                break;
            case FigureType.Cross:
                SpriteSuperIndicator.gameObject.SetActive(false);
                birdAnimationName = GetCrossBombAnimationName(Type);
                if (!string.IsNullOrEmpty(birdAnimationName))
                {
                    MainSprite.renderer.enabled = false;
                    SpriteSuperIndicator.gameObject.SetActive(true);
                    SpriteSuperIndicator.Play(birdAnimationName);
                }
                break;
            case FigureType.BirdToy:
                if (SpriteSuperIndicator != null)
                {
                    if (!string.IsNullOrEmpty(birdAnimationName))
                    {
                        MainSprite.renderer.enabled = false;
                        // The position was reset to zero above, so the bird always ends at y -30
                        // and repeated refreshes do not add up.
                        SpriteSuperIndicator.transform.localPosition += new Vector3(0f, -30f, 0f);
                        SpriteSuperIndicator.gameObject.SetActive(true);
                        SpriteSuperIndicator.Play(birdAnimationName + "Idle");
                        if (SpriteSuperIndicator.Paused)
                        {
                            SpriteSuperIndicator.Resume();
                        }
                    }
                }
                break;
        }

        RefreshAquariumGraphics();
    }

    protected override void ClearType()
    {
        base.ClearType();
        _superType = FigureType.Simple;
        _yetiObject = null;
        _wreathObject = null;
        _boxObject = null;
    }

    /// <summary>
    /// Returns false under a yeti or box. Otherwise it returns true only for types between RedTile
    /// and Diamond, which depends on the declared order of ItemType.
    /// </summary>
    public bool IsNoObjectAbove()
    {
        if (_yetiObject != null || _boxObject != null)
            return false;

        return (Type >= ItemType.RedTile && Type <= ItemType.Diamond);
    }

    public bool IsBusterOrSimple()
    {
        return _superType == FigureType.LongHorizontal ||
            _superType == FigureType.Simple ||
            _superType == FigureType.LongVertical ||
            _superType == FigureType.Cross;
    }

    /// <summary>
    /// A charged cross uses one explode clip whatever its colour; other types without a case get an
    /// empty name, and no clip plays for them.
    /// </summary>
    string GetTileDestroyAnimation(ItemType type)
    {
        if (GetSuperType() == FigureType.Cross)
        {
            return "ChargedExplode";
        }
        switch (type)
        {
            case ItemType.GreenTile:
                return "GreenDestroy";
            case ItemType.BlueTile:
                return "BlueDestroy";
            case ItemType.PurpleTile:
                return "PurpleDestroy";
            case ItemType.RedTile:
                return "RedDestroy";
            case ItemType.YellowTile:
                return "YellowDestroy";
            case ItemType.OrangeTile:
                return "OrangeDestroy";
            case ItemType.Diamond:
                return "DiamondDestroy";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Handles a direct hit. The first matching state wins, in this order: wreath box, box, yeti,
    /// bird, oil, aquarium, diamond, then plain tile. A plain tile hit as the centre only loses its
    /// echinus and package and is not destroyed. Otherwise it reports points once, hides, plays its
    /// destroy clip and is destroyed. Super effects follow, then the destroyer is told the result.
    /// </summary>
    IEnumerator PerformDamage(bool asCenter)
    {
        bool destroy = false;
        bool clearOil = false;
        // Yeti and bird hits switch this off, so their super type sets off no effect here.
        bool activeSuperEffect = true;
        if (IsWreathBox())
        {
            DamageWreathBox();
        }
        else if (IsBox())
        {
            DamageBox(_currentDestroyer);
        }
        else if (IsYetiItem())
        {
            DamageYeti();
            activeSuperEffect = false;
        }
        else if (IsBirdToy())
        {
            DamageBird();
            activeSuperEffect = false;
            destroy = true;
        }
        else if (IsInOil())
        {
            MyFieldController.OnOilDamaged();
            // Oil gives 500 extra points on top of the oil report.
            MyFieldController.TaskController.AddAditionalPoints(this, 500);
            destroy = true;
            clearOil = true;
        }
        else if (IsInAquarium())
        {
            MyFieldController.SoundController.PlaySound(SoundType.game_ribbon_destroy);
            DamageAquarium();
            MyFieldController.ParticlesController.EmmitAquarium1(Coords);
            MyFieldController.ParticlesController.PlayDamageEffect(Coords);
        }
        else if (IsDiamond())
        {
            DamageDiamond();
            destroy = true;
        }
        else
        {
            if (asCenter)
            {
                ClearEchinus();
                SetPackageState(false);
            }
            else
            {
                // The _destroyReported guard stops a second hit from reporting the same tile's
                // points twice.
                if (!_destroyReported)
                {
                    MyFieldController.TaskController.ReportTileDestroyed(this, _superPoints, _simplePoints);
                    ClearPointsModifiers();
                    _destroyReported = true;
                }

                ClearEchinus();
                // With keep-alive set, the sprite stays visible while the destroy clip plays over
                // it.
                MainSprite.renderer.enabled = _keepAlive ? true : false;
                string clipName = GetTileDestroyAnimation(Type);

                if (!string.IsNullOrEmpty(clipName))
                {
                    AdditionalTileAnimatorPlay(clipName, 0.33f);
                }
                destroy = true;
                SetPackageState(false);
            }
        }

        // Super effects run only for non-centre hits. For example, LongHorizontal fires a
        // horizontal fireball from the pool if one is free, plays the explosion sound and waits
        // 0.3 s; with the later 0.1 s wait, it reports after 0.4 s.
        if (!asCenter && activeSuperEffect)
        {
            bool superEffect = false;
            SpriteSuperIndicator.gameObject.SetActive(false);
            switch (_superType)
            {
                case FigureType.Cross:
                    // Cross sets off its effect only when IsCrossBombSecondActivation returns
                    // false.
                    superEffect = !IsCrossBombSecondActivation();
                    break;
                case FigureType.SuperLong:
                    superEffect = true;
                    break;
                case FigureType.LongHorizontal:
                    BaseEffect fireballEffect = MyFieldController.EffectsController.GetFreeItem(EffectType.Fireball);
                    if (fireballEffect != null)
                    {
                        FireballEffectConfig conf = new FireballEffectConfig();
                        conf.Direction = FireballEffectDirection.Horizontal;
                        fireballEffect.Play(this.transform.position, conf);
                    }
                    superEffect = true;
                    SpriteSuperLightIndicator.gameObject.SetActive(false);
                    break;
                case FigureType.LongVertical:
                    BaseEffect verticalFireballEffect = MyFieldController.EffectsController.GetFreeItem(EffectType.Fireball);
                    if (verticalFireballEffect != null)
                    {
                        FireballEffectConfig conf = new FireballEffectConfig();
                        conf.Direction = FireballEffectDirection.Vertical;
                        verticalFireballEffect.Play(this.transform.position, conf);
                    }
                    superEffect = true;
                    SpriteSuperLightIndicator.gameObject.SetActive(false);
                    break;
                case FigureType.DoubleCross:
                    break;
                case FigureType.LongCross:
                    superEffect = true;
                    break;
            }

            if (superEffect)
            {
                MyFieldController.SoundController.PlaySound(SoundType.game_bomb_crossing_explosion);
                yield return new WaitForSeconds(0.3f);
            }
        }

        yield return new WaitForSeconds(0.1f);

        if (clearOil)
        {
            // Oil is cleared only after the wait, so its overlay stays visible during the delay.
            SetOilState(false);
        }

        // Keep-alive forces the result to false and is used up here, so it affects only one
        // damage.
        _currentDestroyer.OnSingleTileDamaged(this, _currentDestroyData, _keepAlive ? false : destroy);
        _keepAlive = false;
    }

    /// <summary>
    /// Handles a hit on a neighbour of the blast. Only oil, wreath box and box react, and oil is
    /// checked before boxes here, unlike in PerformDamage. The tile is destroyed only when it was
    /// in oil, and the destroyer hears back after 0.1 s.
    /// </summary>
    IEnumerator PerformNearDamage()
    {
        bool destroy = false;
        bool clearOil = false;
        if (IsInOil())
        {
            MyFieldController.OnOilDamaged();
            MyFieldController.TaskController.AddAditionalPoints(this, 500);
            ClearPointsModifiers();
            destroy = true;
            clearOil = true;
        }
        else if (IsWreathBox())
        {
            DamageWreathBox();
        }
        else if (IsBox())
        {
            DamageBox(_currentDestroyer);
        }

        yield return new WaitForSeconds(0.1f);

        if (clearOil)
        {
            SetOilState(false);
        }

        _currentDestroyer.OnSingleTileDamaged(this, _currentDestroyData, destroy);
    }

    //===============Spawn Pipe
    public bool IsInPackage()
    {
        return _isInPackage;
    }

    void RefreshPackageGraphics()
    {
        if (_isInPackage)
        {
            Package.SetActive(true);
        }
        else
        {
            Package.SetActive(false);
        }
    }

    public void SetPackageState(bool isEnabled)
    {
        _isInPackage = isEnabled;
        RefreshPackageGraphics();
    }

    //===============Aquarium
    public bool IsInAquarium()
    {
        return _aquariumLevel > 0;
    }

    /// <summary>
    /// There is no floor here; PerformDamage calls this only when the level is above 0.
    /// </summary>
    public void DamageAquarium()
    {
        --_aquariumLevel;
        RefreshAquariumGraphics();
    }

    public void SetAquariumState(int level)
    {
        _aquariumLevel = level;
        RefreshAquariumGraphics();
    }

    /// <summary>
    /// For example, level 2 shows the second graphic, one hit leaves level 1 and the first graphic,
    /// and another hit shows neither.
    /// </summary>
    void RefreshAquariumGraphics()
    {
        if (_aquariumLevel > 1)
        {
            AquariumGraphics1.SetActive(false);
            AquariumGraphics2.SetActive(true);
        }
        else if (_aquariumLevel > 0)
        {
            AquariumGraphics1.SetActive(true);
            AquariumGraphics2.SetActive(false);
        }
        else
        {
            AquariumGraphics1.SetActive(false);
            AquariumGraphics2.SetActive(false);
        }
    }

    //===============CONCH
    void RefreshConchGraphics()
    {
        if (_isInConch)
        {
            ConchGraphics.SetActive(true);
            // A conched tile shows only the conch; its main sprite is hidden.
            MainSprite.renderer.enabled = false;
        }
        else
        {
            ConchGraphics.SetActive(false);
            // Hiding the conch redraws the tile as its type and super type show it.
            RefreshGraphics();
        }
    }

    public void SetConchState(bool enabled)
    {
        _isInConch = enabled;
        RefreshConchGraphics();
    }

    public bool IsInConch()
    {
        return _isInConch;
    }

    //===============Oil
    public bool IsInOil()
    {
        return _isInOil;
    }

    public void SetOilState(bool enabled)
    {
        _isInOil = enabled;
        RefreshOilGraphics();
    }

    void RefreshOilGraphics()
    {
        if (_isInOil)
        {
            OilGraphics.SetActive(true);
        }
        else
        {
            OilGraphics.SetActive(false);
        }
    }

    //===============Echinus
    public void SetEchinusState(int echinusSteps)
    {
        // Any value of 0 or less hides the counter after the refresh.
        _echinusSteps = echinusSteps;
        RefreshGraphics();
    }

    void ClearEchinus()
    {
        _echinusSteps = -1;
        RefreshGraphics();
    }

    public int GetEchinusSteps()
    {
        return _echinusSteps;
    }

    public bool IsEchinus()
    {
        return _echinusSteps > 0;
    }

    /// <summary>
    /// Lowers the counter by one and returns true once it reaches 0 or below. For example, 2
    /// becomes 1 and redraws, returning false; 1 becomes 0 and only hides the text, returning true
    /// without a full refresh.
    /// </summary>
    public bool DecreaseEchinus()
    {
        _echinusSteps--;
        if (_echinusSteps > 0)
        {
            RefreshGraphics();
            return false;
        }
        else
        {
            EchinusText.gameObject.SetActive(false);
            return true;
        }
    }

    public void RefreshEchinusText()
    {
        if (IsEchinus())
        {
            EchinusText.gameObject.SetActive(true);
            EchinusText.text = _echinusSteps.ToString();
            // The shadow gets the same number so the two text meshes stay matched.
            EchinusTextShadow.text = _echinusSteps.ToString();
        }
        else
        {
            EchinusText.gameObject.SetActive(false);
        }
    }

    //===============Cross Bomb
    public bool IsCrossBomb()
    {
        return _superType == FigureType.Cross && _crossBombState > 0;
    }

    public bool IsCrossBombSecondActivation()
    {
        return false;
    }

    public void DamageCrossBomb()
    {
        // The counter is clamped at 0, so extra hits cannot drive it negative.
        --_crossBombState;
        if (_crossBombState < 0)
        {
            _crossBombState = 0;
        }
        RefreshGraphics();
    }

    public void StartCrossBombAnimation()
    {
    }

    public void CrossBombAnimationUpdate()
    {
        if (_crossBombState != 1)
        {
            return;
        }
    }

    public bool IsBoot()
    {
        return Type == ItemType.DownItem;
    }

    //===============Diamond
    public bool IsDiamond()
    {
        // A diamond under a box or wreath box does not count, so PerformDamage damages the cover
        // first.
        return Type == ItemType.Diamond && !IsBox() && !IsWreathBox();
    }

    /// <summary>
    /// Hides the idle diamond, plays its destroy clip for 0.54 s and reports the hit; PerformDamage
    /// then reports it destroyed.
    /// </summary>
    public void DamageDiamond()
    {
        SpriteSuperIndicator.gameObject.SetActive(false);
        string clipName = GetTileDestroyAnimation(Type);
        AdditionalTileAnimatorPlay(clipName, 0.54f);
        MyFieldController.TaskController.ReportDiamondItemDamaged(this);
    }

    public void SetAsSpiritItem(Spirit spirit)
    {
        _spirit = spirit;
    }

    public bool IsSpiritItem()
    {
        return _spirit != null;
    }

    public Spirit GetSpirit()
    {
        return _spirit;
    }

    public bool IsBirdToy()
    {
        return _superType == FigureType.BirdToy;
    }

    /// <summary>
    /// Escape counts only while the tile is still a bird toy.
    /// </summary>
    public bool IsBirdEscaped()
    {
        return IsBirdToy() && _birdEscaped;
    }

    public void SetEscaped(bool isEscaped)
    {
        _birdEscaped = isEscaped; 
    }

    void DamageBird()
    {
        // A bird is reported only when it is not under a box or wreath item.
        if (!IsBox() && !IsWreathItem())
        {
            MyFieldController.TaskController.ReportBirdItemDamaged(this);
        }
    }

    /// <summary>
    /// Builds the clip name "Bird" + colour + "Jump", so a BlueTile plays "BirdBlueJump" and other
    /// types play "BirdJump". It lifts the indicator to y 40 and hooks the animator's events: each
    /// clip event frame calls the jump callback, and clip completion calls the landed callback.
    /// </summary>
    public void BirdPlayJumpAnimation(System.Action<Fish> jumpCallback, System.Action<Fish> landedCallback)
    {
        if (SpriteSuperIndicator != null)
        {
            string animationName = "Bird";
            switch (Type)
            {
                case ItemType.BlueTile: animationName += "Blue"; break;
                case ItemType.RedTile: animationName += "Red"; break;
                case ItemType.GreenTile: animationName += "Green"; break;
                case ItemType.PurpleTile: animationName += "Purple"; break;
                case ItemType.OrangeTile: animationName += "Orange"; break;
                case ItemType.YellowTile: animationName += "Yellow"; break; 
            }
            animationName += "Jump";
            if (!SpriteSuperIndicator.gameObject.activeSelf)
            {
                SpriteSuperIndicator.gameObject.SetActive(true);
            }
            SpriteSuperIndicator.transform.localPosition = new Vector3(SpriteSuperIndicator.transform.localPosition.x, 40f, SpriteSuperIndicator.transform.localPosition.z);
            SpriteSuperIndicator.AnimationEventTriggered = OnBirdJump;
            SpriteSuperIndicator.AnimationCompleted = OnBirdLanded;
            _onBirdJump = jumpCallback;
            _onBirdLanded = landedCallback;
            SpriteSuperIndicator.Play(animationName);
            if (SpriteSuperIndicator.Paused)
            {
                SpriteSuperIndicator.Resume();
            }
        }
    }

    private void OnBirdJump(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int currentFrame)
    {
        if (_onBirdJump != null)
        {
            _onBirdJump(this);
        }
    }

    private void OnBirdLanded(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // The hooks are removed first so later clips on the shared indicator do not call the bird
        // handlers.
        SpriteSuperIndicator.AnimationEventTriggered = null;
        SpriteSuperIndicator.AnimationCompleted = null;
        if (!IsBirdEscaped())
        {
            // A bird that did not escape snaps back to its cell and redraws, which puts its idle
            // indicator back at y -30.
            transform.localPosition = BaseItem.GetLocalPosition(Coords);
            RefreshGraphics();
        }
        if (_onBirdLanded != null)
        {
            _onBirdLanded(this);
        }
    }

    protected override bool IsCanSelect()
    {
        // A tile cannot be selected while input is locked or while any blocking overlay covers it.
        return !(MyFieldController.GetInputLockedState() ||
            IsInAquarium() ||
            IsInConch() ||
            IsInOil() ||
            IsBox() ||
            IsYetiItem() ||
            IsWreathBox() ||
            Type == ItemType.Elf);
    }

    public override bool IsCanDamageBackField()
    {
        return !(IsInOil() ||
            IsInConch() ||
            IsInAquarium() ||
            IsBox());
    }

    public void AddSuperPoints(int value)
    {
        // Points add up until ReportTileDestroyed uses them, and ClearPointsModifiers then resets
        // them.
        _superPoints += value;
    }

    private void ClearPointsModifiers()
    {
        _superPoints = 0;
        _simplePoints = false;
    }

    public void ChangeToSimplePoints()
    { 
        _simplePoints = true;
    }

    public void OnceKeepAlive()
    {
        // Affects only the next PerformDamage to finish, which clears the flag.
        _keepAlive = true;
    }

    protected void OnSuperSpawnAnimatorFinished()
    {
        // The callback is invoked and then cleared, so it runs at most once.
        if (_onSuperSpawnAnimationFinished != null)
        {
            _onSuperSpawnAnimationFinished(this);
            _onSuperSpawnAnimationFinished = null;
        }
    }
}
