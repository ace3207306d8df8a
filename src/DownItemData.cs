/// <summary>
/// Grid cell and DownItem display kind; the cell starts at (0, 0).
/// </summary>
public class DownItemData
{
    public ItemCoords Coords;
    public DownItem.DisplayType DisplayType;
    
    public DownItemData()
    {
        Coords = new ItemCoords(0, 0);
    }
}
