/// <summary>
/// One bird toy on the grid; defaults to FigureType.BirdToy on BlueTile.
/// </summary>
public class LevelBirdToyData
{
    public FigureType Type;
    public ItemType TileType;
    public ItemCoords Coords;

    public LevelBirdToyData()
    {
        Type = FigureType.BirdToy;
        TileType = ItemType.BlueTile;
        Coords = new ItemCoords();
    }
}
