/*
 * Draws a one- or two-level ice block over a field cell and hides it while a box or wreath box
 * fish occupies the cell. Each Damage call breaks one level. PlayAnimation plays the sound and
 * break clip, waits briefly, and reports the hit to the task controller and the destroyer. It
 * removes the object only when the last level goes. ShowFromBox shows the sprite again with a
 * grow-from-half-size effect that Update drives frame by frame.
 */
using UnityEngine;
using System.Collections;

public class Jar : SelectableItem
{
    private const float SCALE_ANIMATION_SPEED = 5f;
    private const float SCALE_ANIMATION_DOWN = 0.5f;
    private const float SCALE_ANIMATION_UP = 1f;

    public tk2dSpriteAnimator SpriteAnimator;


    /// <summary>
    /// 1 for single ice, 2 for double; set by SetLevel and lowered by Damage.
    /// </summary>
    private int _level;
    private TilesDestroyer _tilesDestroyer;
    /// <summary>
    /// 0 idle, 1 shrinking toward SCALE_ANIMATION_DOWN, 2 growing toward SCALE_ANIMATION_UP.
    /// </summary>
    private int _scaleState = 0;
    private Transform _scaleTargetTransform;
    private float _scaledValue = 1;

    public Jar()
        : base()
    {
    }

    void Start()
    {
        RefreshGraphics();
    }

    protected override void RefreshGraphics()
    {
        // если в клетке что-то есть, то не рисуем
        if (_level > 0)
        {
            BaseItem item = MyFieldController.GetMainFieldItem(this);
            if (item != null)
            {
                Fish fish = item as Fish;
                if (fish != null)
                {
                    // Any other fish turns the sprite back on, undoing an earlier hide.
                    if (fish.IsBox() || fish.IsWreathBox())
                    {
                        MainSprite.gameObject.SetActive(false);
                    }
                    else
                    {
                        MainSprite.gameObject.SetActive(true);
                    }
                }
            }
        }

        if (_level > 1)
        {
            MainSprite.SetSprite("ice2");

        }
        else // сбрасываются в случае перехода с двойного льда на одинарный
        {
            MainSprite.SetSprite("ice1");
        }

    }

    public void SetLevel(bool isDouble)
    {
        if (!isDouble)
        {
            _level = 1;
        }
        else
        {
            _level = 2;
        }

        RefreshGraphics();

    }

    public override void Damage(TilesDestroyer tilesDestroyer)
    {
        if (gameObject.activeSelf) // если блок активен, то есть если он не был удален
        {
            // Double ice goes from 2 to 1 and stays; single ice drops to 0 and is destroyed.
            _level--;
            if (_level <= 0)
            {
                StartCoroutine(PlayAnimation(tilesDestroyer, true));
            }
            else
            {
                StartCoroutine(PlayAnimation(tilesDestroyer, false));
            }
        }
    }

    private IEnumerator PlayAnimation(TilesDestroyer tilesDestroyer, bool isDestroy)
    {
        MyFieldController.SoundController.PlaySound(SoundType.game_ice_destroy);

        SpriteAnimator.gameObject.SetActive(true);

        // _level has already been lowered, so a value above 0 means a double block just lost its
        // top layer.
        if (_level > 0)
        {
            SpriteAnimator.Play("DestroyIce2");
        }
        else
        {
            SpriteAnimator.Play("DestroyIce1");
        }

         

        if (isDestroy)
        {
            MainSprite.renderer.enabled = false;
        }
        else
        {
            // Redraws as single ice now that the level is 1.
            RefreshGraphics();
        }

        // The reports go out only after this 0.1 second wait, and the object is destroyed only
        // after both reports.
        yield return new WaitForSeconds(0.1f);

        MyFieldController.TaskController.ReportBackItemDamaged(this);
        tilesDestroyer.OnSingleTileDamaged(this, _currentDestroyData, isDestroy);
        
        if (isDestroy)
        {
            Destroy(gameObject);
        }
    }

    public void ShowFromBox()
    {
        MainSprite.gameObject.SetActive(true);       
        // This starts at half size in state 2, so the sprite grows back to full size; at 5 units
        // per second, 0.5 to 1 takes about 0.1 seconds.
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

            // From full size, state 1 shrinks to half size and state 2 then grows it back: a dip
            // and return.
            _scaleState = 1;
        }
    }

    private void ScaleAnimationUpdate()
    {
        if (_scaleState > 0 && _scaleTargetTransform != null)
        {
            if (_scaleState == 1) // scale down
            {
                _scaledValue -= SCALE_ANIMATION_SPEED * Time.deltaTime;
                if (_scaledValue < SCALE_ANIMATION_DOWN)
                {
                    _scaledValue = SCALE_ANIMATION_DOWN;
                }

                // Clamping assigns the constant exactly, so this equality test reliably ends the
                // stage.
                if (_scaledValue == SCALE_ANIMATION_DOWN)
                {
                    _scaleState = 2;
                }

            }
            else if (_scaleState == 2)  // scale up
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

    void Update()
    {
        ScaleAnimationUpdate();
    }
}
