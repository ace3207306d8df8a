/*
 * Tracks a wreath made of several field items, each part with its own decoration animator, and
 * plays bells once every part is fully decorated. SetItem links items to parts. DamageWreathItem
 * plays a part's next decoration clip, and the part's State rises only when that clip finishes.
 * When the last part reaches state 3 the bells play. Their completion reports to the task
 * controller, releases every item from the wreath and destroys it.
 */
using UnityEngine;

[System.Serializable]
public class WreathItemData
{
    public tk2dSpriteAnimator Animator;
    [HideInInspector]
    public BaseItem Item;
    /// <summary>
    /// Decoration progress of this part, from 0 up to 3.
    /// </summary>
    public int State;
    [HideInInspector]
    public int Index;

    public WreathItemData()
    { }
}

public class Wreath : MonoBehaviour
{
    [HideInInspector]
    public ItemCoords Coords;

    public tk2dSpriteAnimator BellsAnimator;
    public WreathItemData[] Items;
    protected FieldController MyFieldController;

    public Wreath()
    { }


    void Start()
    {

    }

    void OnEnable()
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if(Items[i] != null)
            {
                // Plain assignment replaces any other completion handler on these animators;
                // OnDisable clears them again.
                Items[i].Animator.AnimationCompleted = OnPartAnimationCompleted;
            }            
        }

        if (BellsAnimator != null)
        {
            BellsAnimator.AnimationCompleted = OnBellsAnimationCompleted;
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i] != null)
            {
                Items[i].Animator.AnimationCompleted = null;
            }
        }

        if (BellsAnimator != null)
        {
            BellsAnimator.AnimationCompleted = null;
        }
    }

    public void SetItem(BaseItem item, int part)
    {
        if (part < 0 || part >= Items.Length)
        {
            return;
        }

        // не флексибельно, но просто, если добавим 5 часть, то этого не произойдет
        if (part == 0)
        {
            // Only part 0 sets the controller; without it MyFieldController stays null and Release
            // skips its report.
            Coords = new ItemCoords(item.Coords.I, item.Coords.J);
            MyFieldController = item.MyFieldController;
        }

        Items[part].Item = item;
        Items[part].Index = part;

        item.SetAsWreathItem(this);
    }

    private WreathItemData GetWreathItem(BaseItem item)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if (item == Items[i].Item)
            {
                return Items[i];
            }
        }

        return null;
    }

    private WreathItemData GetWreathItem(tk2dSpriteAnimator animator)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if (animator == Items[i].Animator)
            {
                return Items[i];
            }
        }

        return null;
    }

    public int GetItemState(BaseItem item)
    {
        WreathItemData data = GetWreathItem(item);
        if (data != null)
        {
            return data.State;
        }

        return 0;
    }

    private string GetPartClipName(int partIndex, int state)
    {
        // Parts 0 and 3 use the top clips and parts 1 and 2 the bottom ones; for example, part 2
        // at state 1 plays WreathDecorateBottom1. Other indexes give an empty name.
        switch (partIndex)
        {
            case 0:
                return "WreathDecorateTop" + state.ToString();

            case 1:
                return "WreathDecorateBottom" + state.ToString();

            case 2:
                return "WreathDecorateBottom" + state.ToString();

            case 3:
                return "WreathDecorateTop" + state.ToString();
        }

        return string.Empty;
    }

    public void DamageWreathItem(BaseItem item)
    {
        WreathItemData wreathData = GetWreathItem(item);
        if (wreathData == null)
        {
            return;
        }

        if (wreathData.Animator != null)
        {
            // State is raised in OnPartAnimationCompleted, not here, so repeated hits before a
            // clip ends request the same next clip again.
            if (wreathData.State < 3)
            {
                wreathData.Animator.Play(GetPartClipName(wreathData.Index, wreathData.State + 1));
            }
        }
    }

    public bool IsDecorated()
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i].State < 3)
            {
                return false;
            }
        }

        return true;
    }

    private void OnPartAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        WreathItemData data = GetWreathItem(animator);
        if (data != null)
        {
            // An animator that matches no part still triggers the check below.
            data.State++;
        }

        if (IsDecorated())
        {
            Debug.Log("Bells!");
            PlayBellsAnimation();
        }
    }

    private void PlayBellsAnimation()
    {
        if (BellsAnimator != null)
        {
            BellsAnimator.gameObject.SetActive(true);
            BellsAnimator.Play();
            if (BellsAnimator.Paused)
            {
                BellsAnimator.Resume();
            }
        }
    }

    private void OnBellsAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        Release();
    }

    private void Release()
    {
        if (MyFieldController != null)
        {
            MyFieldController.TaskController.ReportWreathItemDamaged(this);
        }
        

        if (Items != null)
        {
            for (int i = 0; i < Items.Length; i++)
            {
                if(Items[i] != null)
                {
                    // Each item's link to the wreath is cleared before the wreath object is
                    // destroyed.
                    Items[i].Item.SetAsWreathItem(null);
                }                
            }
        }
        Destroy(gameObject);
    }
}
