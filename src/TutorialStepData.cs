using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tutorial step: which cells are shown and selectable, and the tip text.
/// </summary>
public class TutorialStepData
{
    public LevelTutorialOperation Operation;
    public List<ItemCoords> Displayed;
    public List<ItemCoords> Selectable;
    public Vector3 TipPostition;
    public string TipText;

    public TutorialStepData()
    {
        Operation = LevelTutorialOperation.none;
        Displayed = new List<ItemCoords>();
        Selectable = new List<ItemCoords>();
    }

    public void Read(LevelLoading.Tutorial input)
    {
        if (input.operation.type == "swap")
        {
            Operation = LevelTutorialOperation.swap;
            // Rect bounds are cast to int and the max is exclusive, e.g. xMin 1 and xMax 3 give
            // columns 1 and 2.
            foreach (Rect rct in input.visible_cells)
            {
                for (int xx = (int)rct.xMin; xx < (int)rct.xMax; xx++)
                {
                    for (int yy = (int)rct.yMin; yy < (int)rct.yMax; yy++)
                    {
                        ItemCoords cell = new ItemCoords(xx, yy);
                        Displayed.Add(cell);
                    }
                }
            }

            try
            {
                // The message key with dots replaced by underscores must name a LangElement; parse
                // failures are logged and leave TipText null.
                string text = input.message.Replace(".", "_");
                Debug.Log(text);
                LangElement lang = (LangElement)Enum.Parse(typeof (LangElement), text);
                TipText = LangManager.GetText(lang);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            // Selectable takes the input's list by reference rather than a copy.
            Selectable = input.operation.cells;
        }
        else if (input.operation.type == "combos")
        {
            Operation = LevelTutorialOperation.combos;
        }
    }
}
