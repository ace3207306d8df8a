/*
 * Implements a box that covers field items. AddItem links items to the box, SetLevel sets the
 * remaining hit count and shows the matching opening clip paused, and each Damage call lowers the
 * count and plays the next clip. When the count reaches zero, an animation event reveals the
 * covered items with a grow-in scale animation driven from Update. The box deactivates itself once
 * its final clip completes. Animator callbacks are attached only while the component is enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Box : SelectableItem
{

    private const float SCALE_ANIMATION_SPEED = 5.0f;
    private const float SCALE_ANIMATION_DOWN = 0.5f;
    private const float SCALE_ANIMATION_UP = 1.0f;

    public tk2dSpriteAnimator Animator;

    /// <summary>
    /// Remaining hits. Values 3, 2 and 1 are closed stages, and 0 or less means the box is opened.
    /// </summary>
    private int _boxState;
    
    /// <summary>
    /// Covered items, each one linked back to this box through SetAsBoxItem.
    /// </summary>
    private List<BaseItem> _items;

    /// <summary>
    /// Transforms currently growing in. They all share the single _scaledValue.
    /// </summary>
    private List<Transform> _scaleTransforms;

    private float _scaledValue = 1.0f;

    public Box()
    {
        _items = new List<BaseItem>();
        _scaleTransforms = new List<Transform>();
    }

    private void OnEnable()
    {
        Animator.AnimationCompleted = OnBoxAnimationCompleted;
        Animator.AnimationEventTriggered = OnBoxAnimationTriggered;
    }

    private void OnDisable()
    {
        Animator.AnimationCompleted = null;
        Animator.AnimationEventTriggered = null;
    }

    public void AddItem(BaseItem item)
    {
        if (item != null)
        {
            // Duplicates are ignored, so an item is linked and listed only once.
            if (!_items.Contains(item))
            {
                item.SetAsBoxItem(this);
                _items.Add(item);
            }
        }
    }

    public bool Contains(ItemType type)
    {
        for(int i = 0; i < _items.Count; ++i)
        {
            if(_items[i] != null && _items[i].Type == type)
            {
                return true;
            }
        }
        return false;
    }

    public void SetLevel(int index)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Each level shows the first frame of the clip its next hit will play, paused. Any other
        // index sets the state without changing the clip.
        if (index == 3)
        {
            Animator.Play("OpenBox2");
            Animator.Pause();
            Animator.SetFrame(0);
        }
        else if (index == 2)
        {
            Animator.Play("OpenBox3");
            Animator.Pause();
            Animator.SetFrame(0);
        }
        else if (index == 1)
        {
            Animator.Play("DestroyBox");
            Animator.Pause();
            Animator.SetFrame(0);
        }
        _boxState = index;
    }

    public bool IsOpened()
    {
        return _boxState <= 0;
    }

    public bool IsBox()
    {
        return _boxState > 0;
    }

    public override void Damage(TilesDestroyer tilesDestroyer)
    {
        // From 3, one hit gives 2 and plays OpenBox2. From 1, a hit gives 0 and plays DestroyBox.
        // A value below zero is clamped to 0 and replays DestroyBox.
        _boxState--;

        // Going from 4 to 3 changes no animation.
        if (_boxState == 3)
        {
        }
        else if (_boxState == 2)
        {
            Animator.Play("OpenBox2");
            if (Animator.Paused)
            {
                Animator.Resume();
            }
        }
        else if (_boxState == 1)
        {
            Animator.Play("OpenBox3");
            if (Animator.Paused)
            {
                Animator.Resume();
            }
        }
        else if (_boxState <= 0)
        {
            _boxState = 0;
            Animator.Play("DestroyBox");
            if (Animator.Paused)
            {
                Animator.Resume();
            }
        }
    }

    private void OnBoxAnimationTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int currentFrame)
    {
        // Only an event at state 0, which comes from the destroy clip, reveals the contents;
        // events from earlier clips do nothing here.
        if(_boxState == 0)
        {
            ShowItems();
            RefreshGraphics();
            if(IsYetiItem())
            {
                Yeti yeti = GetYeti();
                if(yeti != null)
                {
                    yeti.ShowFromBox();
                }
            }

            // The back-field item under this box is cast to Jar and told to appear.
            BaseItem backItem = MyFieldController.GetBackFieldItem(this);
            if(backItem != null)
            {
                Jar jar = (Jar)backItem;
                if(jar != null)
                {
                    jar.ShowFromBox();
                }
            }
        }
    }

    private void OnBoxAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // Deactivating the object also disables the component, so OnDisable detaches the animator
        // callbacks.
        if (_boxState == 0)
        {
            RefreshGraphics();
            gameObject.SetActive(false);
        }
    }

    private void ShowItems()
    {
        for(int i = 0; i < _items.Count; ++i)
        {
            if(_items[i] != null)
            {
                OpenItem(_items[i]);
            }
        }
    }

    private void OpenItem(BaseItem item)
    {
        ShowItem(item);
    }

    private void ShowItem(BaseItem target)
    {
        // Skips an item that is already growing. Other items are unlinked from the box, shrunk to
        // half size and activated if hidden.
        if (target != null && !_scaleTransforms.Contains(target.transform))
        {
            target.SetAsBoxItem(null);
            // Resetting the shared value restarts the grow for every transform still in the list.
            _scaledValue = SCALE_ANIMATION_DOWN;
            Vector3 scale = target.transform.localScale;
            scale.x = _scaledValue;
            scale.y = _scaledValue;
            scale.z = _scaledValue;
            target.transform.localScale = scale;
            _scaleTransforms.Add(target.transform);

            if (!target.gameObject.activeSelf)
            {
                target.gameObject.SetActive(true);
            }
        }
    }

    private void Update()
    {
        UpdateOpenItems();
    }

    private void UpdateOpenItems()
    {
        if (_scaleTransforms.Count == 0)
        {
            return;
        }
        // At 5 per second, the scale goes from 0.5 to 1.0 in 0.1 s.
        _scaledValue += SCALE_ANIMATION_SPEED * Time.deltaTime;
        if (_scaledValue > SCALE_ANIMATION_UP)
        {
            _scaledValue = SCALE_ANIMATION_UP;
        }

        for (int i = 0; i < _scaleTransforms.Count; ++i)
        {
            if (_scaleTransforms[i] != null)
            {
                Vector3 scale = _scaleTransforms[i].localScale;
                scale.x = _scaledValue;
                scale.y = _scaledValue;
                scale.z = _scaledValue;
                _scaleTransforms[i].localScale = scale;
            }
        }

        // The exact comparison holds because the value was clamped to SCALE_ANIMATION_UP above.
        // Clearing the list stops the per-frame work.
        if (_scaledValue == SCALE_ANIMATION_UP)
        {
            _scaleTransforms.Clear();
        }
    }
}
