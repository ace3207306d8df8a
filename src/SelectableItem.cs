/*
 * Turns mouse input on a field item into selection calls on the field controller and shows or
 * hides the item's selection indicator. In bonus selection mode only the input lock is checked;
 * otherwise IsCanSelect, which subclasses override, decides. SelectionFilter holds options for
 * choosing items, including an exclusion list that starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectableItem : BaseItem
{
    public GameObject SelectionIndicator;

    public SelectableItem()
        : base()
    {
    }

    protected override void Start()
    {
        base.Start();

        if (SelectionIndicator != null)
        {
            SelectionIndicator.SetActive(false);
        }
    }

    void OnMouseDown()
    {
        if (MyFieldController.GetSelectionModeState())
        {
            // The indicator is left untouched in this mode.
            if (IsCanSelectByBonus())
            {
                MyFieldController.OnItemSelect(this);
            }
        }
        else if (IsCanSelect())
        {
            bool selected = MyFieldController.OnItemSelect(this);
            // The indicator follows OnItemSelect's result, so a refused selection hides it.
            EnableSelectionIndicator(selected);
        }
    }

    void OnMouseUp()
    {

    }

    void OnMouseEnter()
    {
        // Entering an item while the left button is held reports a drag across items.
        if (Input.GetMouseButton(0))
        {
            if (IsCanSelect())
            {
                MyFieldController.OnSelectableItemMouseEnter(this);
            }

        }
    }

    public void EnableSelectionIndicator(bool isEnable)
    {
        if (SelectionIndicator != null)
        {
            SelectionIndicator.SetActive(isEnable);
        }
    }

    protected virtual bool IsCanSelect()
    {
        // Selection is blocked while input is locked, and for wreath boxes, yeti homes, yeti
        // items, yetis and elves.
        return !(MyFieldController.GetInputLockedState() || this.IsWreathBox() || this.Type == ItemType.YetiHome || this.IsYetiItem()
            || this.IsYeti() || this.Type == ItemType.Elf);
    }

    protected bool IsCanSelectByBonus()
    {
        return !(MyFieldController.GetInputLockedState());
    }

    protected override void ClearType()
    {
        base.ClearType();
    }
}

public class SelectionFilter
{
    public List<SelectableItem> ExcludeInstances;
    public bool IncludeBlock;
    public bool IncludeDown;
    public bool IncludeSuperLong;
    public bool ExcludeStatic;
    public bool IncludeIce;

    public SelectionFilter()
    {
        ExcludeInstances = new List<SelectableItem>();
    }
}
