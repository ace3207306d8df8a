/*
 * A stone block with up to three levels that loses one level per hit, whether the hit is direct or
 * from a neighbor. It shows a colored or plain sprite for its current level. Both damage entry
 * points store the destroyer and start the same coroutine. The coroutine waits a frame and lowers
 * Level, destroying the stone with a particle burst at zero. It then reports the hit to the task
 * controller, the particle effects and the destroyer. ChangeLevel only sets the value; the sprite
 * changes on the next RefreshGraphics.
 */
using UnityEngine;
using System.Collections;

public class Stone : SelectableItem
{
    /// <summary>
    /// Remaining hits, expected to be 1 to 3; other values keep whatever sprite is already shown.
    /// </summary>
    public int Level;

    public Stone()
        : base()
    {

    }

    // damage but without chain
    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformNearDamage());
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        // Direct damage takes the same path as neighbor damage.
        StartCoroutine(PerformNearDamage());
    }

    private IEnumerator PerformNearDamage()
    {
        //imitate some waiting time
        yield return null;

        Level--;
        bool destroy = false;
        if (Level <= 0)
        {
            destroy = true;
            // Unity defers Destroy to the end of the frame, so the reports below still run on this
            // object.
            Destroy(gameObject);

            MyFieldController.ParticlesController.EmmitStone(Coords, Type);
        }
        else
        {
            RefreshGraphics();
        }

        MyFieldController.TaskController.ReportBlockItemDamaged(this);
        MyFieldController.ParticlesController.PlayDamageEffect(Coords);
        // destroy tells the destroyer whether the stone is gone or only weakened.
        _currentDestroyer.OnSingleTileDamaged(this, _currentDestroyData, destroy);
    }

    public void ChangeLevel(int level)
    {
        // Does not redraw; the sprite matches only after RefreshGraphics next runs.
        Level = level;
    }

    protected override void RefreshGraphics()
    {
        // Colored stones number their sprite suffix the opposite way from Level: Level 3 uses _1
        // and Level 1 uses _3. For example, a blue stone hit from 3 to 2 switches from cs_blue_1
        // to cs_blue_2.
        switch (Type)
        {
            case ItemType.StoneBlue:
                switch (Level)
                {
                    case 1:
                        MainSprite.SetSprite("cs_blue_3");
                        break;
                    case 2:
                        MainSprite.SetSprite("cs_blue_2");
                        break;
                    case 3:
                        MainSprite.SetSprite("cs_blue_1");
                        break;
                }
                break;
            case ItemType.StoneGreen:
                switch (Level)
                {
                    case 1:
                        MainSprite.SetSprite("cs_green_3");
                        break;
                    case 2:
                        MainSprite.SetSprite("cs_green_2");
                        break;
                    case 3:
                        MainSprite.SetSprite("cs_green_1");
                        break;
                }
                break;
            case ItemType.StonePurple:
                switch (Level)
                {
                    case 1:
                        MainSprite.SetSprite("cs_purple_3");
                        break;
                    case 2:
                        MainSprite.SetSprite("cs_purple_2");
                        break;
                    case 3:
                        MainSprite.SetSprite("cs_purple_1");
                        break;
                }
                break;
            case ItemType.StoneRed:
                switch (Level)
                {
                    case 1:
                        MainSprite.SetSprite("cs_red_3");
                        break;
                    case 2:
                        MainSprite.SetSprite("cs_red_2");
                        break;
                    case 3:
                        MainSprite.SetSprite("cs_red_1");
                        break;
                }
                break;
            case ItemType.StoneWhite:
                switch (Level)
                {
                    case 1:
                        MainSprite.SetSprite("cs_white_3");
                        break;
                    case 2:
                        MainSprite.SetSprite("cs_white_2");
                        break;
                    case 3:
                        MainSprite.SetSprite("cs_white_1");
                        break;
                }
                break;
            case ItemType.StoneYellow:
                switch (Level)
                {
                    case 1:
                        MainSprite.SetSprite("cs_yellow_3");
                        break;
                    case 2:
                        MainSprite.SetSprite("cs_yellow_2");
                        break;
                    case 3:
                        MainSprite.SetSprite("cs_yellow_1");
                        break;
                }
                break;
            // Any type not listed uses Stone, Stone2 and Stone3, in the same order as Level.
            default:
                switch (Level)
                {
                    case 1:
                        MainSprite.SetSprite("Stone");
                        break;
                    case 2:
                        MainSprite.SetSprite("Stone2");
                        break;
                    case 3:
                        MainSprite.SetSprite("Stone3");
                        break;
                }
                break;
        }
        
    }

}
