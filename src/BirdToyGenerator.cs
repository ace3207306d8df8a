/*
 * Reads a bird spawner's settings from level JSON and turns a given Fish into a bird toy of a
 * weighted random color. It spawns only once enough items have been destroyed since its last
 * spawn. The constructor lays each color's chance end to end on one number line. GetRandomizedType
 * draws a point on that line and maps the matching slot through GetItemTypeFromIndex. TryGenerate
 * is the public entry: it asks CanGenerate, which also moves the destroyed-count baseline, and
 * then spends one from the item budget.
 */
using System;
using UnityEngine;

public class BirdToyGenerator
{
    private const string TYPE_KEY = "type";
    private const string COL_KEY = "col";
    private const string ROW_KEY = "row";
    private const string FACTOR_KEY = "factor";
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
    /// <summary>
    /// Each color's half-open slot [min, max) on the chance line; _maxRange is the total of all
    /// positive weights.
    /// </summary>
    private float[] _rangesMax = new float[Constants.COLORS_COUNT];
    private float[] _rangesMin = new float[Constants.COLORS_COUNT];
    private float _maxRange = 0;
    private int _startAmountDestroyed;

    public BirdToyGenerator(JsonObject.JSON json)
    {
        // Any other type leaves every setting at its default, so _itemsLeft is 0, IsInfinityCount
        // is false and CanGenerate never passes.
        if (json.ToString(TYPE_KEY) == "bird")
        {
            Step = json.ToInt(STEP_KEY);
            SpawnPos = new ItemCoords(json.ToInt(COL_KEY), json.ToInt(ROW_KEY));
            MaxCount = json.ToInt(MAXCOUNT_KEY);
            IsInfinityCount = json.ToBoolean(INFINITY_KEY);
            MaxOnField = json.ToInt(MAX_ON_FIELD_KEY);
            Step = json.ToInt(STEP_KEY);

            for (int i = 0; i < Chances.Length; i++)
            {
                Chances[i] = json.ToJSON(FACTOR_KEY).ToFloat(string.Format("bird_{0}", Constants.COLOR_NAMES[i]));

                if (Chances[i] > 0)
                {
                    // Example: chances 2, 0, 1 give slots [0,2) and [2,3) with _maxRange 3. The
                    // zero-weight color keeps min and max at 0, a slot no value can fall in.
                    _rangesMin[i] = _maxRange;
                    _rangesMax[i] = _maxRange + Chances[i];
                    _maxRange = _rangesMax[i];
                }
            }
        }

        _itemsLeft = MaxCount;
        _startAmountDestroyed = 0;
    }

    private bool CanGenerate(int curItemsOnField, int destroyed)
    {
        // A MaxOnField of 0 means there is no cap on items already on the field.
        if (MaxOnField > curItemsOnField || MaxOnField == 0)
        {
            if (_itemsLeft > 0 || IsInfinityCount)
            {
                // destroyed is a running total. Example with Step 5 and baseline 0: totals up to 4
                // fail, while 7 passes and becomes the baseline, so the next spawn needs 12.
                if (destroyed - _startAmountDestroyed >= Step)
                {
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

    public bool TryGenerate(int curItemsOnField, Fish fish, int destroyed)
    {
        bool result = false;

        if (CanGenerate(curItemsOnField, destroyed))
        {
            result = true;
            _itemsLeft--;

            fish.ChangeType(GetRandomizedType());
            fish.ChangeSuperType(FigureType.BirdToy, true);
            fish.transform.localPosition -= new Vector3(0, Constants.CELL_SIZE, 0);
            fish.BirdPlayJumpAnimation(null, null);
        }

        return result;
    }

    private ItemType GetRandomizedType()
    {
        // Unity's float Range includes both ends, so a draw of exactly _maxRange matches no slot.
        // When every weight is zero, every draw misses too. Both cases fall through to BlueTile.
        float randomValue = UnityEngine.Random.Range(0.0f, _maxRange);

        for (int i = 0; i < Chances.Length; i++)
        {
            if (_rangesMax[i] >= 0 && _rangesMin[i] >= 0 && randomValue >= _rangesMin[i] && randomValue < _rangesMax[i])
            {
                return GetItemTypeFromIndex(i);
            }
        }

        return ItemType.BlueTile;
    }

    private ItemType GetItemTypeFromIndex(int i)
    {
        // Index order must match Constants.COLOR_NAMES, which is used for the factor keys; any
        // index above 5 yields RedTile.
        switch (i)
        {
            case 0:
                {
                    return ItemType.BlueTile;
                }

            case 1:
                {
                    return ItemType.GreenTile;
                }

            case 2:
                {
                    return ItemType.OrangeTile;
                }

            case 3:
                {
                    return ItemType.PurpleTile;
                }

            case 4:
                {
                    return ItemType.RedTile;
                }

            case 5:
                {
                    return ItemType.YellowTile;
                }

            default:
                return ItemType.RedTile;
        }
    }
}
