/*
 * Pairs a store kind with a public key; ShopController passes only the Google keys into the
 * OpenIAB options.
 */
using System;

[Serializable]
public class ItemStore
{
    public StoreTypes Type;
    public string PublicKey;
}
