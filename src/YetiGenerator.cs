/*
 * Reads a yeti spawner's position, limits and simple-yeti chance from level JSON, and decides from
 * the running destroyed total when a yeti may spawn. It also classifies a random number as an
 * alpha or a simple yeti. A true result from CanGenerate already spends one from the budget and
 * moves the baseline.
 */
using UnityEngine;

public class YetiGenerator
{
    private const string TYPE_KEY = "type";
    private const string COL_KEY = "col";
    private const string ROW_KEY = "row";
    private const string MAXCOUNT_KEY = "maxCount";
    private const string MAX_ON_FIELD_KEY = "maxOnField";
    private const string STEP_KEY = "step";
    private const string INFINITY_KEY = "infinityMaxCount";
    private const string FACTOR_KEY = "factor";

    public ItemCoords SpawnPos;
    public float[] Chances = new float[Constants.COLORS_COUNT];
    public int Step;
    public int MaxCount;
    public bool IsInfinityCount;
    public int MaxOnField;
    public float ChanceSimpleYeti;

    private int _itemsLeft;
    private int _startAmountDestroyed;

    public YetiGenerator(JsonObject.JSON json)
    {
        // Any other type leaves every limit at its default, so CanGenerate never returns true.
        if (json.ToString(TYPE_KEY) == "yeti")
        {
            Step = json.ToInt(STEP_KEY);
            SpawnPos = new ItemCoords(json.ToInt(COL_KEY), json.ToInt(ROW_KEY));
            MaxCount = json.ToInt(MAXCOUNT_KEY);
            IsInfinityCount = json.ToBoolean(INFINITY_KEY);
            MaxOnField = json.ToInt(MAX_ON_FIELD_KEY);
            Step = json.ToInt(STEP_KEY);
            // The chance is read from the "1" entry of the factor object.
            ChanceSimpleYeti = json.ToJSON(FACTOR_KEY).ToFloat("1");
        }

        _itemsLeft = MaxCount;
        _startAmountDestroyed = 0;
    }

    public bool CanGenerate(int curItemsOnField, int destroyed)
    {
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

    public bool IsAlphaYeti(float randomFloat)
    {
        // Example: with ChanceSimpleYeti at 0.7, a value of 0.85 gives an alpha yeti, and 0.7 or
        // less gives a simple one.
        return randomFloat > ChanceSimpleYeti;
    }

    public ItemCoords GetPos()
    {
        return SpawnPos;
    }
}
