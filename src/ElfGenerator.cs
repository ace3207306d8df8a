/*
 * Reads an elf spawner's position and limits from level JSON and decides, from the running
 * destroyed total, when a new elf may spawn. It places nothing itself. A true result from
 * CanGenerate already spends one from the budget and resets the baseline, so each such call counts
 * as a spawn.
 */
using UnityEngine;

public class ElfGenerator
{
    private const string TYPE_KEY = "type";
    private const string COL_KEY = "col";
    private const string ROW_KEY = "row";
    private const string MAXCOUNT_KEY = "maxCount";
    private const string MAX_ON_FIELD_KEY = "maxOnField";
    private const string STEP_KEY = "step";
    private const string INFINITY_KEY = "infinityMaxCount";

    public ItemCoords SpawnPos;
    public float[] Chances = new float[Constants.COLORS_COUNT];
    public int Step;
    public int MaxCount;
    public bool IsInfinityCount;
    public int MaxOnField;

    private int _itemsLeft;
    private int _startAmountDestroyed;

    public ElfGenerator(JsonObject.JSON json)
    {
        // Any other type leaves all limits at their defaults, so CanGenerate never returns true.
        if (json.ToString(TYPE_KEY) == "elf")
        {
            Step = json.ToInt(STEP_KEY);
            SpawnPos = new ItemCoords(json.ToInt(COL_KEY), json.ToInt(ROW_KEY));
            MaxCount = json.ToInt(MAXCOUNT_KEY);
            IsInfinityCount = json.ToBoolean(INFINITY_KEY);
            MaxOnField = json.ToInt(MAX_ON_FIELD_KEY);
            Step = json.ToInt(STEP_KEY);
        }

        _itemsLeft = MaxCount;
        _startAmountDestroyed = 0;
    }

    public bool CanGenerate(int curItemsOnField, int destroyed)
    {
        // A MaxOnField of 0 means no cap. Example with Step 3: destroyed totals of 3, then 6, then
        // 9 each allow one elf.
        if (MaxOnField > curItemsOnField || MaxOnField == 0)
        {
            if (_itemsLeft > 0 || IsInfinityCount)
            {
                if (destroyed - _startAmountDestroyed >= Step)
                {
                    _itemsLeft--;
                    _startAmountDestroyed = destroyed;
                    return true;
                }
            }
        }

        return false;
    }

    public ItemCoords GetPos()
    {
        return SpawnPos;
    }
}
