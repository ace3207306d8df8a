/// <summary>
/// Holds how a level spawns DownItems: the spawn period, the total and on-field limits, the
/// per-kind chances, and which field inputs can receive them. Read copies the level's bag settings
/// only when its ability flag is set; otherwise zeros and false remain. A factor key missing from
/// the dictionary reads as 0. OnFieldDownItems is not reset by Read, so the count made by
/// LevelFieldData.AddDownItems survives it.
/// </summary>
public class DownItemGenerationData
{
    public float[] Chances; //sock, cap, candy
    public int Quantity;
    public int MaxOnField;
    public int Period;
    public bool[] TargetInputs;
    public int OnFieldDownItems;

    public DownItemGenerationData()
    {
        Chances = new float[3];
        TargetInputs = new bool[Constants.FIELD_SIZE];
    }

    public void Read(LevelLoading.Level level)
    {
        if (level.drops.bag.ability)
        {
            Period = level.drops.bag.step;
            Quantity = level.drops.bag.max;
            MaxOnField = level.drops.bag.maxOnField;
            for (int i = 0; i < level.drops.bag.targetInputs.Length; i++)
            {
                TargetInputs[i] = level.drops.bag.targetInputs[i];
            }
            Chances[0] = ReadDownItemChance(level.drops.bag.factors, "sock");
            Chances[1] = ReadDownItemChance(level.drops.bag.factors, "cap");
            Chances[2] = ReadDownItemChance(level.drops.bag.factors, "candy");
        }
    }
    private float ReadDownItemChance(System.Collections.Generic.Dictionary<string, float> input, string key)
    {
        if (input.ContainsKey(key))
        {
            return input[key];
        }
        return 0f;
    }
}
