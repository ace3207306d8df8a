/*
 * Spawns a Yeti at this home's cell under the same parent and marks it FromHome. GetYeti also sets
 * the alpha flag and refreshes again so the idle clip matches, then initialises the piece on the
 * field.
 */
using UnityEngine;

public class YetiHome : BaseItem
{
    public Yeti YetiPrefab;
    
    public Yeti CreateYeti()
    {
        Yeti yeti = GameObject.Instantiate(YetiPrefab, Vector3.zero, Quaternion.identity) as Yeti;
        yeti.transform.parent = transform.parent;
        yeti.transform.localPosition = GetLocalPosition(Coords);
        yeti.Coords = Coords;
        yeti.FromHome = true;
        yeti.Refresh();
        return yeti;
    }

    public Yeti GetYeti(bool isAlpha)
    {
        Yeti yeti = CreateYeti();
        yeti.AlphaYeti = isAlpha;
        yeti.Refresh();
        yeti.Init(yeti.Coords, _transform.parent, ItemType.Yeti, MyFieldController);
        return yeti;
    }
}
