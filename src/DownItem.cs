/*
 * Implements a collectable item shown as a sock, cap or candy. While the item is inside a box, a
 * hit only damages the box. Otherwise a hit reports the item destroyed, notifies the task
 * controller once and removes the game object. The item cannot be selected while boxed, and its
 * sprite renderer is hidden then.
 */
using UnityEngine;

public class DownItem : MovingItem {

    public enum DisplayType
    {
        Sock,
        Cap,
        Candy
    }

    public DisplayType DisplayTypeSelf;

    public override void Damage(TilesDestroyer destroyer)
    {
        if (IsBox())
        {
            DamageBox(destroyer);
            destroyer.OnSingleTileDamaged(this, _currentDestroyData, false);
        }
        else
        {
            destroyer.OnSingleTileDamaged(this, _currentDestroyData, true);
            // The inherited _destroyReported flag stops the task controller from counting the same
            // item twice.
            if (!_destroyReported)
            {
                MyFieldController.TaskController.ReportDownItemDestroyed(this);
                _destroyReported = true;
            }
            Destroy(gameObject);
        }
    }

    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        if (IsBox())
        {
            DamageBox(destroyer);
        }
        // The base call reports the tile as not destroyed, whether or not a box was hit.
        base.DamageAsNearItem(destroyer);
    }

    protected override bool IsCanSelect()
    {
        return !IsBox();
    }

    protected override void RefreshGraphics()
    {
        if (IsBox())
        {
            MainSprite.renderer.enabled = false;
        }
        else
        {
            MainSprite.renderer.enabled = true;
        }

        switch (DisplayTypeSelf)
        {
            case DisplayType.Sock:
                MainSprite.SetSprite("sock");
                break;
            case DisplayType.Cap:
                MainSprite.SetSprite("cap");
                break;
            case DisplayType.Candy:
                MainSprite.SetSprite("candy");
                break;
        }
    }
}
