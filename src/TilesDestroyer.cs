/*
 * Gathers the board items that a match or special piece should damage, sends each one its damage
 * call, and counts completions until the whole batch is done. Both grids are indexed [I, J]: the
 * main grid holds pieces and the back grid holds the tiles beneath them. Each batch shares one
 * ItemDestroyData. The start methods and AddToDamageList set or raise TilesToDestoy as items are
 * queued, and OnSingleTileDamaged raises DestroyedTiles per report. At the target it releases
 * pooled pieces, raises OnDestroyedTiles and runs the batch callback. In sequence mode,
 * PrepareDestroySequence only builds per-item lists, the DamageItemInSequence methods fire them
 * later, and EndDamageSequence closes the mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TilesDestroyer
{
    /// <summary>
    /// These are the same array objects the caller passed in, so nulling a cell here empties that
    /// cell for every holder of the array.
    /// </summary>
    private BaseItem[,] _mainField;
    private BaseItem[,] _backField;

    private TilePoolController _poolController;
    private FieldController _fieldController;

    /// <summary>
    /// Set when any batch starts. Cleared when a batch completes outside sequence mode, or by
    /// EndDamageSequence.
    /// </summary>
    private bool _isAnimated;
    /// <summary>
    /// While set, batch completion in OnSingleTileDamaged leaves _isAnimated on, so only
    /// EndDamageSequence clears it.
    /// </summary>
    private bool _sequenceMode;

    /// <summary>
    /// Holds one entry per item given to PrepareDestroySequence. It is null until that method first
    /// runs, so the DamageItemInSequence methods need it called first.
    /// </summary>
    private List<ItemSequenceData> _sequenceDataList;

    /// <summary>
    /// Raised once a batch reaches its target, passing the number of reports that asked for their
    /// tile to be destroyed.
    /// </summary>
    public event Action<int> OnDestroyedTiles;

    public TilesDestroyer(FieldController fieldController, BaseItem[,] mainField, BaseItem[,] backField)
    {
        _mainField = mainField;
        _backField = backField;

        _poolController = fieldController.PoolController;
        _fieldController = fieldController;
    }

    /// <summary>
    /// Queues each listed item, plus any super pieces its zone reaches, into one shared batch
    /// without damaging anything, and records which queued items came from which listed item.
    /// asCenter and getNear are false, so no neighbor ring is gathered for the listed items.
    /// </summary>
    public void PrepareDestroySequence(List<BaseItem> itemsList, Action onDestroyAnimationEnds)
    {
        _isAnimated = true;

        ItemDestroyData destroyData = new ItemDestroyData()
        {
            OnDestroyComplete = onDestroyAnimationEnds
        };

        _sequenceDataList = new List<ItemSequenceData>();

        _sequenceMode = true;

        List<BaseItem> center = new List<BaseItem>();
        List<BaseItem> damage = new List<BaseItem>();
        List<BaseItem> nearItems = new List<BaseItem>();

        foreach (BaseItem item in itemsList)
        {
            // The list sizes before the call mark where this item's additions start. For example,
            // if damage held 3 entries and this item's chain queues 4 more, indices 3 to 6 form
            // its DamageList.
            int damageCount = damage.Count;
            int centerCount = center.Count;
            int nearCount = nearItems.Count;

            AddToDamageList(item, damage, center, nearItems, destroyData, false, false);

            ItemSequenceData sequenceData = new ItemSequenceData();

            sequenceData.MainItem = item;
            sequenceData.DamageList = new List<BaseItem>();
            sequenceData.CenterList = new List<BaseItem>();
            sequenceData.NearList = new List<BaseItem>();

            for (int i = damageCount; i < damage.Count; i++)
            {
                // TilesToDestoy was already raised inside AddToDamageList, so the batch completes
                // only once items from every entry have reported. The data is attached now so it
                // is in place before DamageInSequence damages the item.
                destroyData.SubItems.Add(damage[i]);
                damage[i].SetItemDestroyData(destroyData);

                sequenceData.DamageList.Add(damage[i]);
            }
            for (int i = centerCount; i < center.Count; i++)
            {
                destroyData.SubItems.Add(center[i]);
                center[i].SetItemDestroyData(destroyData);

                sequenceData.CenterList.Add(center[i]);
            }
            for (int i = nearCount; i < nearItems.Count; i++)
            {
                destroyData.SubItems.Add(nearItems[i]);
                nearItems[i].SetItemDestroyData(destroyData);

                sequenceData.NearList.Add(nearItems[i]);
            }

            _sequenceDataList.Add(sequenceData);
        }
    }

    /// <summary>
    /// Fires only the entry whose MainItem is this exact object. An item that was not given to
    /// PrepareDestroySequence matches nothing, and no damage happens.
    /// </summary>
    public void DamageItemInSequence(BaseItem itemInSequence)
    {
        for (int i = 0; i < _sequenceDataList.Count; i++)
        {
            if (itemInSequence == _sequenceDataList[i].MainItem)
            {
                DamageInSequence(_sequenceDataList[i]);
            }
        }
    }

    /// <summary>
    /// Fires every entry in preparation order. Nothing records which entries already ran, so an
    /// entry fired earlier through DamageItemInSequence is damaged again.
    /// </summary>
    public void DamageAllItemsInSequence()
    {
        for (int i = 0; i < _sequenceDataList.Count; i++)
        {
            DamageInSequence(_sequenceDataList[i]);
        }
    }

    /// <summary>
    /// Uses the same order as StartDestroyAnimation: direct damage first, then centers, then
    /// neighbors.
    /// </summary>
    private void DamageInSequence(ItemSequenceData sequenceData)
    {
        foreach (BaseItem item in sequenceData.DamageList)
        {
            item.Damage(this);
        }

        foreach (BaseItem item in sequenceData.CenterList)
        {
            item.DamageAsCenter(this);
        }

        foreach (BaseItem item in sequenceData.NearList)
        {
            item.DamageAsNearItem(this);
        }
    }

    /// <summary>
    /// Clears both flags at once, whatever count the batch has reached. This is needed because
    /// completion leaves _isAnimated set while in sequence mode.
    /// </summary>
    public void EndDamageSequence()
    {
        _isAnimated = false;
        _sequenceMode = false;
    }

    /// <summary>
    /// Builds one batch from every combo kind in the container, then damages it in three passes.
    /// Same-color combos queue their cells without neighbors. All other kinds also queue each
    /// cell's four orthogonal neighbors into nearItems.
    /// </summary>
    public void StartDestroyAnimation(ComboInfoContainer comboInfoContainer, Action onDestoyAnimationEnds)
    {
        _isAnimated = true;

        ItemDestroyData destroyData = new ItemDestroyData()
        {
            ComboInfo = comboInfoContainer,
            OnDestroyComplete = onDestoyAnimationEnds
        };

        List<BaseItem> center = new List<BaseItem>();
        List<BaseItem> damage = new List<BaseItem>();
        List<BaseItem> nearItems = new List<BaseItem>();

        foreach (CombinationInfo info in comboInfoContainer.SameColor)
        {
            AddToDamageList(info.Center, damage, center, nearItems, destroyData, false, false);

            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damage, center, nearItems, destroyData, false, false);
            }
        }

        foreach (CombinationInfo info in comboInfoContainer.Simple)
        {
            AddToDamageList(info.Center, damage, center, nearItems, destroyData, false, true);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damage, center, nearItems, destroyData, false, true);
            }
        }

        foreach (CombinationInfo info in comboInfoContainer.LongHorizontal)
        {
            // The center is queued before ChangeSuperType, so AddToDamageList expands the zone of
            // the super type the fish had before this match, not the type it is given here. The
            // cast needs the center to be a Fish.
            AddToDamageList(info.Center, damage, center, nearItems, destroyData, true, true);
            (info.Center as Fish).ChangeSuperType(FigureType.LongHorizontal);

            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damage, center, nearItems, destroyData, false, true);
            }
        }

        foreach (CombinationInfo info in comboInfoContainer.LongVertical)
        {
            AddToDamageList(info.Center, damage, center, nearItems, destroyData, true, true);
            (info.Center as Fish).ChangeSuperType(FigureType.LongVertical);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damage, center, nearItems, destroyData, false, true);
            }
        }

        foreach (CombinationInfo info in comboInfoContainer.SuperLong)
        {
            AddToDamageList(info.Center, damage, center, nearItems, destroyData, true, true);
            (info.Center as Fish).ChangeSuperType(FigureType.SuperLong);

            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damage, center, nearItems, destroyData, false, true);
            }
        }

        foreach (CombinationInfo info in comboInfoContainer.Crosses)
        {
            AddToDamageList(info.Center, damage, center, nearItems, destroyData, true, true);

            (info.Center as Fish).ChangeSuperType(FigureType.Cross);

            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, damage, center, nearItems, destroyData, false, true);
            }
        }

        // Boots entries are single items, each queued with its neighbors.
        foreach (BaseItem item in comboInfoContainer.Boots)
        {
            AddToDamageList(item, damage, center, nearItems, destroyData, false, true);
        }

        // A cell queued both for direct damage and as a neighbor was counted in each list.
        // Dropping one near entry and taking back one count keeps the target equal to the damage
        // calls made. For example, a fish inside a line blast that also touches the match is
        // counted twice, then back to once.
        foreach (BaseItem item in damage)
        {
            if (nearItems.Contains(item))
            {
                nearItems.Remove(item);
                destroyData.TilesToDestoy--;
            }

            // The data is set before Damage, so the item already holds the batch when its damage
            // runs.
            destroyData.SubItems.Add(item);
            item.SetItemDestroyData(destroyData);
            item.Damage(this);
        }

        // Centers get DamageAsCenter and are not checked against the damage or near lists here.
        foreach (BaseItem item in center)
        {
            destroyData.SubItems.Add(item);
            item.SetItemDestroyData(destroyData);
            item.DamageAsCenter(this);
        }

        foreach (BaseItem item in nearItems)
        {
            destroyData.SubItems.Add(item);
            item.SetItemDestroyData(destroyData);
            item.DamageAsNearItem(this);
        }
    }

    /// <summary>
    /// A batch of one with no SubItems entry: the first OnSingleTileDamaged report carrying this
    /// data completes it.
    /// </summary>
    public void StartSingleDestroyAnimation(BaseItem item, Action onDestoyAnimationEnds)
    {
        _isAnimated = true;

        ItemDestroyData destroyData = new ItemDestroyData()
        {
            TilesToDestoy = 1,
            OnDestroyComplete = onDestoyAnimationEnds
        };

        item.SetItemDestroyData(destroyData);
        item.Damage(this);
    }

    /// <summary>
    /// The target equals the list size, and no neighbors, back tiles or super zones are gathered.
    /// An empty list damages nothing, so no report arrives and _isAnimated stays set.
    /// </summary>
    public void StartItemsDestroyAnimation(List<BaseItem> items, Action onDestoyAnimationEnds)
    {
        _isAnimated = true;

        ItemDestroyData destroyData = new ItemDestroyData()
        {
            TilesToDestoy = items.Count,
            OnDestroyComplete = onDestoyAnimationEnds
        };

        for (int i = 0; i < items.Count; i++)
        {
            items[i].SetItemDestroyData(destroyData);
            items[i].Damage(this);
        }
    }

    #region GetItemsForDestroy

    public int GetVerticalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool detectStopItems = true)
    {
        int stopItemPos = -1;
        if (detectStopItems)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                if (_mainField[centerCoords.I, i] != null && IsSuperLongStopItem(_mainField[centerCoords.I, i]))
                {
                    stopItemPos = i;
                    break;
                }
            }
        }

        int count = 0;

        // With no stop item, stopItemPos stays -1, the first branch runs and i never equals it,
        // so all 9 cells are taken.
        if (stopItemPos < 0 || stopItemPos > centerCoords.J)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                ItemCoords coords = new ItemCoords(centerCoords.I, i);
                count += CheckAndAddLine(coords, listToAdd);
                if (i == stopItemPos)
                {
                    break;
                }
            }
        }
        else
        {
            for (int i = 8; i >= 0; i--)
            {
                ItemCoords coords = new ItemCoords(centerCoords.I, i);
                count += CheckAndAddLine(coords, listToAdd);
                if (i == stopItemPos)
                {
                    break;
                }
            }
        }

        return count;
    }

    public int GetHorizontalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool detectStopItems = true)
    {
        int stopItemPos = -1;
        if (detectStopItems)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                if (_mainField[i, centerCoords.J] != null && IsSuperLongStopItem(_mainField[i, centerCoords.J]))
                {
                    stopItemPos = i;
                    break;
                }
            }
        }

        int count = 0;
        if (stopItemPos < 0 || stopItemPos > centerCoords.I)
        {
            for (int i = 0; i < Constants.FIELD_SIZE; i++)
            {
                ItemCoords coords = new ItemCoords(i, centerCoords.J);
                count += CheckAndAddLine(coords, listToAdd);
                if (i == stopItemPos)
                {
                    break;
                }
            }
        }
        else
        {
            for (int i = 8; i >= 0; i--)
            {
                ItemCoords coords = new ItemCoords(i, centerCoords.J);
                count += CheckAndAddLine(coords, listToAdd);
                if (i == stopItemPos)
                {
                    break;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Only Fish whose IsDiamond holds stop a line; non-Fish items fail the cast and return false.
    /// </summary>
    public bool IsSuperLongStopItem(BaseItem item)
    {
        Fish fish = item as Fish;
        return fish != null && fish.IsDiamond();
    }

    /// <summary>
    /// Adds one cell when IsCanTakeInLine allows it: the main item if present, else the back tile.
    /// A RunFish also adds whatever GetRandomColorItems appends, and that count joins the result. A
    /// main item of any other type yields 0 and hides the back tile under it.
    /// </summary>
    public int CheckAndAddLine(ItemCoords iCoords, List<BaseItem> listToAdd)
    {
        int count = 0;
        if (IsCanTakeInLine(iCoords))
        {
            if (_mainField[iCoords.I, iCoords.J] != null)
            {
                count++;
                listToAdd.Add(_mainField[iCoords.I, iCoords.J]);
                if (_mainField[iCoords.I, iCoords.J].Type == ItemType.RunFish)
                {
                    count += _fieldController.GetRandomColorItems(listToAdd);
                }
            }
            else if (IsBackItemExists(iCoords))
            {
                listToAdd.Add(_backField[iCoords.I, iCoords.J]);
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Works like CheckAndAddLine but with no type filter: any main item is taken, and the back
    /// tile only when the main cell is empty.
    /// </summary>
    public int GetSingleAndRun(ItemCoords coords, List<BaseItem> listToAdd)
    {
        int count = 0;
        if (_mainField[coords.I, coords.J] != null)
        {
            listToAdd.Add(_mainField[coords.I, coords.J]);
            if (_mainField[coords.I, coords.J].Type == ItemType.RunFish)
            {
                count += _fieldController.GetRandomColorItems(listToAdd);
            }
            count++;
        }
        else if (IsBackItemExists(coords))
        {
            listToAdd.Add(_backField[coords.I, coords.J]);
            count++;
        }

        return count;
    }

    /// <summary>
    /// Takes three lines each way: the row and column through the center, plus the columns at I±1
    /// and rows at J±1 that lie on the board, so center (0,4) skips column I=-1. The lines cross,
    /// so the same item is added and counted more than once; AddToDamageList drops the repeats with
    /// its Contains checks.
    /// </summary>
    public int GetTipleCross(ItemCoords centerCoords, List<BaseItem> listToAdd)
    {
        int count = 0;

        count += GetHorizontalAndRun(centerCoords, listToAdd, true);
        count += GetVerticalAndRun(centerCoords, listToAdd, true);

        ItemCoords coords = new ItemCoords(centerCoords.I + 1, centerCoords.J);
        if (coords.I < Constants.FIELD_SIZE)
        {
            count += GetVerticalAndRun(coords, listToAdd, true);
        }
        coords = new ItemCoords(centerCoords.I - 1, centerCoords.J);
        if (coords.I >= 0)
        {
            count += GetVerticalAndRun(coords, listToAdd, true);
        }

        coords = new ItemCoords(centerCoords.I, centerCoords.J - 1);
        if (coords.J >= 0)
        {
            count += GetHorizontalAndRun(coords, listToAdd, true);
        }
        coords = new ItemCoords(centerCoords.I, centerCoords.J + 1);
        if (coords.J < Constants.FIELD_SIZE)
        {
            count += GetHorizontalAndRun(coords, listToAdd, true);
        }
        return count;
    }

    /// <summary>
    /// Covers the eight cells around the center, without the center itself.
    /// </summary>
    public int GetExplodeZone(ItemCoords centerCoords, List<BaseItem> listToAdd)
    {
        int count = 0;

        count += GetItemWithDelta(centerCoords, 1, 0, listToAdd);
        count += GetItemWithDelta(centerCoords, 1, 1, listToAdd);
        count += GetItemWithDelta(centerCoords, 1, -1, listToAdd);

        count += GetItemWithDelta(centerCoords, -1, 0, listToAdd);
        count += GetItemWithDelta(centerCoords, -1, 1, listToAdd);
        count += GetItemWithDelta(centerCoords, -1, -1, listToAdd);

        count += GetItemWithDelta(centerCoords, 0, 1, listToAdd);
        count += GetItemWithDelta(centerCoords, 0, -1, listToAdd);

        return count;
    }

    /// <summary>
    /// Covers every cell of the 5x5 square around the center except the center: 24 lookups, with
    /// off-board ones adding nothing.
    /// </summary>
    public int GetBigExploideZone(ItemCoords centerCoords, List<BaseItem> listToAdd)
    {
        int count = 0;
        // Row 2
        count += GetItemWithDelta(centerCoords, -2, 2, listToAdd);
        count += GetItemWithDelta(centerCoords, -1, 2, listToAdd);
        count += GetItemWithDelta(centerCoords, 0, 2, listToAdd);
        count += GetItemWithDelta(centerCoords, 1, 2, listToAdd);
        count += GetItemWithDelta(centerCoords, 2, 2, listToAdd);

        // Row 1
        count += GetItemWithDelta(centerCoords, -2, 1, listToAdd);
        count += GetItemWithDelta(centerCoords, -1, 1, listToAdd);
        count += GetItemWithDelta(centerCoords, 0, 1, listToAdd);
        count += GetItemWithDelta(centerCoords, 1, 1, listToAdd);
        count += GetItemWithDelta(centerCoords, 2, 1, listToAdd);

        // Row 0
        count += GetItemWithDelta(centerCoords, -2, 0, listToAdd);
        count += GetItemWithDelta(centerCoords, -1, 0, listToAdd);
        count += GetItemWithDelta(centerCoords, 1, 0, listToAdd);
        count += GetItemWithDelta(centerCoords, 2, 0, listToAdd);

        // Row -1
        count += GetItemWithDelta(centerCoords, -2, -1, listToAdd);
        count += GetItemWithDelta(centerCoords, -1, -1, listToAdd);
        count += GetItemWithDelta(centerCoords, 0, -1, listToAdd);
        count += GetItemWithDelta(centerCoords, 1, -1, listToAdd);
        count += GetItemWithDelta(centerCoords, 2, -1, listToAdd);

        // Row -2
        count += GetItemWithDelta(centerCoords, -2, -2, listToAdd);
        count += GetItemWithDelta(centerCoords, -1, -2, listToAdd);
        count += GetItemWithDelta(centerCoords, 0, -2, listToAdd);
        count += GetItemWithDelta(centerCoords, 1, -2, listToAdd);
        count += GetItemWithDelta(centerCoords, 2, -2, listToAdd);

        return count;
    }

    /// <summary>
    /// Checks the four orthogonal neighbors. stoneMask at its default Hole admits every stone kind;
    /// any other value admits only gray Stone and the stone paired with that tile type in
    /// IsCanAddStone. AddToDamageList passes the matched item's type, so a BlueTile match reaches
    /// StoneBlue and Stone but not StoneRed.
    /// </summary>
    public int GetLittleCross(ItemCoords centerCoords, List<BaseItem> listToAdd,  ItemType stoneMask = ItemType.Hole)
    {
        int count = 0;

        count += GetItemWithDelta(centerCoords, 1, 0, listToAdd, stoneMask);
        count += GetItemWithDelta(centerCoords, -1, 0, listToAdd, stoneMask);
        count += GetItemWithDelta(centerCoords, 0, 1, listToAdd, stoneMask);
        count += GetItemWithDelta(centerCoords, 0, -1, listToAdd, stoneMask);

        return count;
    }

    /// <summary>
    /// Collects adjacent Fish objects only, with no damage filter, no back tiles and no count.
    /// </summary>
    public void GetLittleCrossFish(ItemCoords centerCoords, List<Fish> listToAdd)
    {
        GetItemWithDeltaFish(centerCoords, 1, 0, listToAdd);
        GetItemWithDeltaFish(centerCoords, -1, 0, listToAdd);
        GetItemWithDeltaFish(centerCoords, 0, 1, listToAdd);
        GetItemWithDeltaFish(centerCoords, 0, -1, listToAdd);
    }

    /// <summary>
    /// Bounds-checks the offset cell, then adds its main item if it is damageable or an admitted
    /// stone; a main item failing both adds nothing, not even its back tile. CanNear tests the
    /// center cell, not the target. With a yeti fish at the center, the else branch runs instead,
    /// so the target's back tile is still added. An empty main cell over a back tile adds that back
    /// tile.
    /// </summary>
    private int GetItemWithDelta(ItemCoords center, int iDelta, int jDelta, List<BaseItem> listToAdd, ItemType stoneMask = ItemType.Hole)
    {
        int i = center.I + iDelta;
        int j = center.J + jDelta;

        int count = 0;

        if (i >= 0 && i < Constants.FIELD_SIZE && j >= 0 && j < Constants.FIELD_SIZE)
        {
            if (_mainField[i, j] != null && CanNear(center.I, center.J))
            {
                bool add = IsDamagable(_mainField[i, j]);

                if (stoneMask != ItemType.Hole)
                {
                    add = add || IsCanAddStone(_mainField[i, j].Type, stoneMask);
                }
                else
                {
                    add = add || IsStone(_mainField[i, j].Type);
                }
                if (add)
                {
                    listToAdd.Add(_mainField[i, j]);
                    count++;
                }
            }
            else if (IsBackItemExists(i, j))
            {
                listToAdd.Add(_backField[i, j]);
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns false only when the cell holds a Fish marked as a yeti item; an empty cell passes.
    /// </summary>
    private bool CanNear(int i, int j)
    {
        if (_mainField[i,j] is Fish)
        {
            Fish fish = _mainField[i, j] as Fish;
            return !fish.IsYetiItem();
        }
        return true;
    }

    private void GetItemWithDeltaFish(ItemCoords center, int iDelta, int jDelta, List<Fish> listToAdd)
    {
        int i = center.I + iDelta;
        int j = center.J + jDelta;

        if (i >= 0 && i < Constants.FIELD_SIZE && j >= 0 && j < Constants.FIELD_SIZE && _mainField[i, j] != null && _mainField[i, j] is Fish)
        {
            listToAdd.Add(_mainField[i, j] as Fish);
        }
    }
    #endregion

    #region det item functions
    /// <summary>
    /// Line effects accept fish, RunFish, stones, Boss, Diamond, Elf, yeti, wreath and box items.
    /// Any other main item blocks the cell even with a back tile under it, while an empty main cell
    /// passes only when a back tile lies beneath.
    /// </summary>
    public bool IsCanTakeInLine(ItemCoords coords)
    {
        BaseItem item = _mainField[coords.I, coords.J];
        if (item != null)
        {
            return IsFish(item.Type) || item.Type == ItemType.RunFish || IsStone(item.Type) || item.Type == ItemType.Boss
                || item.Type == ItemType.Diamond || item.Type == ItemType.Elf || item.IsYetiItem() || item.IsWreathItem() || item.IsBox();
        }
        else if (IsBackItemExists(coords))
        {
            return true;
        }
        return false;
    }

    private bool IsBackItemExists(ItemCoords coords)
    {
        return _backField[coords.I, coords.J] != null;
    }

    private bool IsBackItemExists(int i, int j)
    {
        return IsBackItemExists(new ItemCoords(i, j));
    }

    /// <summary>
    /// Boxes pass first; after that come Boss, Elf, the fish type range, or a Fish that is a box,
    /// diamond or wreath box. Stones are left out here because GetItemWithDelta admits them through
    /// its own stone checks.
    /// </summary>
    private bool IsDamagable(BaseItem item)
    {
        if (item == null)
        {
            return false;
        }

        if (item.IsBox())
        {
            return true;
        }

        Fish fish = item as Fish;

        return item.Type == ItemType.Boss || item.Type == ItemType.Elf || IsFish(item.Type) || (fish != null && (fish.IsBox() || fish.IsDiamond() || fish.IsWreathBox()));
    }

    /// <summary>
    /// Relies on enum order, with every fish type lying from FishBegin to FishEnd inclusive, so a
    /// new fish type must be placed in that range.
    /// </summary>
    private bool IsFish(ItemType type)
    {
        return type >= ItemType.FishBegin && type <= ItemType.FishEnd;
    }

    /// <summary>
    /// Lists the seven stone kinds; IsCanAddStone pairs each colored one with a tile type.
    /// </summary>
    private bool IsStone(ItemType type)
    {
        return type == ItemType.Stone ||
            type == ItemType.StoneBlue ||
            type == ItemType.StoneGreen ||
            type == ItemType.StonePurple ||
            type == ItemType.StoneRed ||
            type == ItemType.StoneWhite ||
            type == ItemType.StoneYellow;
    }

    private bool IsBirdToy(BaseItem item)
    {
        Fish fish = item as Fish;
        return fish != null && fish.GetSuperType() == FigureType.BirdToy;
    }

    /// <summary>
    /// Gray Stone passes for any mask. Each colored stone passes only with its paired tile, with
    /// StoneWhite pairing with OrangeTile. Non-stones give false.
    /// </summary>
    private bool IsCanAddStone(ItemType type, ItemType mask)
    {
        if (IsStone(type))
        {
            if ((type == ItemType.Stone))
            {
                return true;
            }
            if ((type == ItemType.StoneBlue && mask == ItemType.BlueTile))
            {
                return true;
            }
            if ((type == ItemType.StoneGreen && mask == ItemType.GreenTile))
            {
                return true;
            }
            if ((type == ItemType.StonePurple && mask == ItemType.PurpleTile))
            {
                return true;
            }
            if ((type == ItemType.StoneRed && mask == ItemType.RedTile))
            {
                return true;
            }
            if ((type == ItemType.StoneWhite && mask == ItemType.OrangeTile))
            {
                return true;
            }
            if ((type == ItemType.StoneYellow && mask == ItemType.YellowTile))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Covers the fish range plus RunFish; OnSingleTileDamaged uses it together with IsDiamond to
    /// pick the items returned to the pool.
    /// </summary>
    private bool IsFishOrRun(ItemType type)
    {
        return (type >= ItemType.FishBegin && type <= ItemType.FishEnd) || type == ItemType.RunFish;
    }

    private bool IsDiamond(ItemType type)
    {
        return type == ItemType.Diamond;
    }

    private bool IsElf(ItemType type)
    {
        return type == ItemType.Elf;
    }
    #endregion

    #region DestroyItems

    /// <summary>
    /// Core of batch building. A non-center item is queued and counted only if it is in neither
    /// list, while a center is appended and counted unconditionally. A Fish passing
    /// CheckCanActivateSuperItem then expands its super type's zone, queuing each new cell through
    /// a recursive call without neighbors, so super pieces caught in the zone chain their own
    /// zones. With getNear set, the four neighbors go to nearItems and their count joins the
    /// target.
    /// </summary>
    private void AddToDamageList(BaseItem item, List<BaseItem> listToDamage, List<BaseItem> centers, List<BaseItem> nearItems, ItemDestroyData destroyData, bool asCenter = false, bool getNear = true)
    {
        // Set when this call newly queued a non-back-tile item or a center; only then may the back
        // tile under a super fish join the batch.
        bool backItemExists = false;

        if (!asCenter)
        {
            if (!centers.Contains(item) && !listToDamage.Contains(item))
            {
                destroyData.TilesToDestoy++;
                listToDamage.Add(item);

                if (item.Type != ItemType.BackTile1 && item.Type != ItemType.BackTile2)
                {
                    backItemExists = true;
                }
            }
        }
        else
        {
            backItemExists = true;

            centers.Add(item);
            destroyData.TilesToDestoy++;
        }

        if (item is Fish && CheckCanActivateSuperItem(item))
        {
            List<BaseItem> horizontalLine = new List<BaseItem>();
            List<BaseItem> verticalLine = new List<BaseItem>();
            List<BaseItem> simpleLine = new List<BaseItem>();

            // Super types without a case here get no zone expansion.
            switch ((item as Fish).GetSuperType())
            {
                case FigureType.LongHorizontal:

                    GetHorizontalAndRun(item.Coords, horizontalLine);
                    foreach (BaseItem iItem in horizontalLine)
                    {
                        // Each recursive item is queued before its own zone is expanded, so a
                        // chain that reaches an already queued piece stops at these checks and the
                        // recursion ends.
                        if (!listToDamage.Contains(iItem) && !centers.Contains(iItem))
                        {
                            AddToDamageList(iItem, listToDamage, centers, nearItems, destroyData, false, false);
                        }
                    }
                    break;
                case FigureType.LongVertical:

                    GetVerticalAndRun(item.Coords, verticalLine);
                    foreach (BaseItem iItem in verticalLine)
                    {
                        if (!listToDamage.Contains(iItem) && !centers.Contains(iItem))
                        {
                            AddToDamageList(iItem, listToDamage, centers, nearItems, destroyData, false, false);
                        }
                    }
                    break;
                case FigureType.Cross:

                    GetExplodeZone(item.Coords, simpleLine);
                    foreach (BaseItem iItem in simpleLine)
                    {
                        if (!listToDamage.Contains(iItem) && !centers.Contains(iItem))
                        {
                            AddToDamageList(iItem, listToDamage, centers, nearItems, destroyData, false, false);
                        }
                    }

                    break;
                case FigureType.LongCross:
                    GetTipleCross(item.Coords, simpleLine);
                    foreach (BaseItem iItem in simpleLine)
                    {
                        if (!listToDamage.Contains(iItem) && !centers.Contains(iItem))
                        {
                            AddToDamageList(iItem, listToDamage, centers, nearItems, destroyData, false, false);
                        }
                    }
                    break;
                case FigureType.DoubleCross:
                    GetBigExploideZone(item.Coords, simpleLine);
                    foreach (BaseItem iItem in simpleLine)
                    {
                        if (!listToDamage.Contains(iItem) && !centers.Contains(iItem))
                        {
                            AddToDamageList(iItem, listToDamage, centers, nearItems, destroyData, false, false);
                        }
                    }
                    break;
            }

            // The back tile is added only for a super fish, and only when the main item at its
            // cell allows it through IsCanDamageBackField.
            if (backItemExists)
            {
                AddBackField(listToDamage, item.Coords, destroyData);
            }
        }

        // Neighbor stones must match item.Type through GetLittleCross's mask. Neighbors are not
        // checked against the damage list here; StartDestroyAnimation reconciles the two lists.
        if (getNear)
        {
            destroyData.TilesToDestoy += GetLittleCross(item.Coords, nearItems, item.Type);
        }
    }

    /// <summary>
    /// Non-Fish items and non-yeti fish pass, so a yeti fish gets no super zone in AddToDamageList.
    /// </summary>
    public bool CheckCanActivateSuperItem(BaseItem item)
    {
        Fish fish = item as Fish;
        return fish == null || !fish.IsYetiItem();
    }

    /// <summary>
    /// Counts the back tile into the target as it is queued. It needs a main item at these
    /// coordinates, since that item's IsCanDamageBackField decides.
    /// </summary>
    private void AddBackField(List<BaseItem> listToAdd, ItemCoords coords, ItemDestroyData destroyData)
    {
        if (_backField[coords.I, coords.J] != null && _mainField[coords.I, coords.J].IsCanDamageBackField())
        {
            destroyData.TilesToDestoy++;
            listToAdd.Add(_backField[coords.I, coords.J]);
        }
    }
    #endregion

    /// <summary>
    /// Handles one item report for a batch. Every report counts toward DestroyedTiles, but only
    /// reports with destroyTile set count toward ClearItemsCount and clear the grid. Fish, RunFish
    /// and Diamond leave the main grid and are queued once for pool release. Elf, DownItem and
    /// stones only leave the main grid, back tiles leave the back grid, and other types stay where
    /// they are.
    /// </summary>
    public void OnSingleTileDamaged(BaseItem item, ItemDestroyData destroyData, bool destroyTile = true)
    {
        // Remove on an item that is not in SubItems, as in single or item-list batches, changes
        // nothing.
        destroyData.SubItems.Remove(item);
        destroyData.DestroyedTiles++;

        if (destroyTile)
        {
            destroyData.ClearItemsCount++;
            if (IsFishOrRun(item.Type) || IsDiamond(item.Type))
            {
                ClearMainField(item);
                if (!destroyData.ItemsToRelease.Contains(item))
                {
                    destroyData.ItemsToRelease.Add(item);
                }
            }
            else
            {
                switch (item.Type)
                {
                    case ItemType.Elf:
                        ClearMainField(item);
                        break;
                    case ItemType.DownItem:
                        ClearMainField(item);
                        break;
                    case ItemType.BackTile1:
                    case ItemType.BackTile2:
                        _backField[item.Coords.I, item.Coords.J] = null;
                        break;
                    case ItemType.Stone:
                        ClearMainField(item);
                        break;
                    case ItemType.StoneBlue:
                        ClearMainField(item);
                        break;
                    case ItemType.StoneGreen:
                        ClearMainField(item);
                        break;
                    case ItemType.StonePurple:
                        ClearMainField(item);
                        break;
                    case ItemType.StoneRed:
                        ClearMainField(item);
                        break;
                    case ItemType.StoneWhite:
                        ClearMainField(item);
                        break;
                    case ItemType.StoneYellow:
                        ClearMainField(item);
                        break;
                    default:
                        break;
                }
            }
        }

        // Reaching the target finishes the batch; for example, a target of 5 fires on the fifth
        // report. Pooled items are released only now, after all reports, followed by the flag, the
        // event and the callback in that order.
        if (destroyData.DestroyedTiles >= destroyData.TilesToDestoy)
        {
            foreach (BaseItem iItem in destroyData.ItemsToRelease)
            {
                _poolController.ReleaseItem(iItem as MovingItem);
            }

            if (!_sequenceMode)
            {
                _isAnimated = false;
            }

            if (OnDestroyedTiles != null)
            {
                OnDestroyedTiles(destroyData.ClearItemsCount);
            }

            if (destroyData.OnDestroyComplete != null)
            {
                destroyData.OnDestroyComplete();
            }
        }
    }

    private void ClearMainField(ItemCoords coords)
    {
        _mainField[coords.I, coords.J] = null;
    }

    /// <summary>
    /// Nulls the cell only if it still holds this very item, so a cell that another item has since
    /// moved into is left intact.
    /// </summary>
    private void ClearMainField(BaseItem item)
    {
        if (_mainField[item.Coords.I, item.Coords.J] == item)
        {
            _mainField[item.Coords.I, item.Coords.J] = null;
        }
    }

    public bool IsAnimated()
    {
        return _isAnimated;
    }
}

/// <summary>
/// Holds the slices of one prepared batch that belong to a single listed item;
/// PrepareDestroySequence fills them and replaces the lists.
/// </summary>
public class ItemSequenceData
{
    public BaseItem MainItem;
    public List<BaseItem> DamageList;
    public List<BaseItem> CenterList;
    public List<BaseItem> NearList;

    public ItemSequenceData()
    {
        CenterList = new List<BaseItem>();
        CenterList = new List<BaseItem>();
        NearList = new List<BaseItem>();
    }
}

/// <summary>
/// Bookkeeping shared by all items of one batch; completion fires when DestroyedTiles reaches
/// TilesToDestoy.
/// </summary>
public class ItemDestroyData
{
    public BaseItem Item;
    /// <summary>
    /// Items queued by PrepareDestroySequence or StartDestroyAnimation that have not yet reported;
    /// each report removes its item.
    /// </summary>
    public List<BaseItem> SubItems;
    /// <summary>
    /// Pieces to return to the pool when the batch completes, kept without duplicates.
    /// </summary>
    public List<BaseItem> ItemsToRelease;
    public int DestroyedTiles;
    public int TilesToDestoy;
    public int ClearItemsCount;

    /// <summary>
    /// Set only by StartDestroyAnimation.
    /// </summary>
    public ComboInfoContainer ComboInfo;

    public Action OnDestroyComplete;

    public ItemDestroyData()
    {
        ItemsToRelease = new List<BaseItem>();
        SubItems = new List<BaseItem>();
    }
}
