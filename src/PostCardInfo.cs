/// <summary>
/// Postcard catalogue entry. IsFree treats any zero or negative Price as free.
/// </summary>
public class PostCardInfo
{
    public int CardId;
    public string SpriteName;
    public int Price;

    public PostCardInfo() { }

    public bool IsFree()
    {
        return Price <= 0;
    }
}
