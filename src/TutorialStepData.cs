/*
 * Converts one loader tutorial entry into a step. A "swap" entry expands its visible rectangles
 * into cells, looks up its tip text and takes the selectable cells; a "combos" entry only sets the
 * operation. Any other type leaves the step as none with empty lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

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
            foreach (Rect area in input.visible_cells)
            {
                // Bounds are cast to int and the max edges are exclusive. For example, a Rect at
                // (2, 3) sized 2x1 yields cells (2, 3) and (3, 3).
                for (int x = (int)area.xMin; x < (int)area.xMax; x++)
                {
                    for (int y = (int)area.yMin; y < (int)area.yMax; y++)
                    {
                        ItemCoords cell = new ItemCoords(x, y);
                        Displayed.Add(cell);
                    }
                }
            }

            try
            {
                // Dots become underscores so the message matches an enum member name, for example
                // "a.b" becomes "a_b". A failed parse is logged and leaves TipText null.
                string text = input.message.Replace(".", "_");
                Debug.Log(text);
                LangElement lang = (LangElement)Enum.Parse(typeof (LangElement), text);
                TipText = LangManager.GetText(lang);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            // Selectable takes the input's own list object in place of the empty list from the
            // constructor.
            Selectable = input.operation.cells;
        }
        else if (input.operation.type == "combos")
        {
            Operation = LevelTutorialOperation.combos;
        }
    }
}
