/*
 * Pairs a moving item with its destination cell and an optional per-item completion callback.
 */
using System;

public class MoveInfo
{
   public MovingItem Item;
   public ItemCoords Position;
   public Action<MoveInfo> OnMoveFinished;

   public MoveInfo(MovingItem item, ItemCoords position)
   {
      Item = item;
      Position = position;
   }

}
