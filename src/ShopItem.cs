/*
 * Links a ShopTypes value to the store SKU name that ShopController maps, queries and buys.
 */
using System;

[Serializable]
public class ShopItem
{
    public ShopTypes Type;
    public string Name;
}
