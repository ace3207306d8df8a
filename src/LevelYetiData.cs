/// <summary>
/// Yeti kind and grid position; kind defaults to 1.
/// </summary>
public class LevelYetiData
{
    public int Type;
    public int I;
    public int J;

    public LevelYetiData()
    {
        Type = 1;    
    }
}
