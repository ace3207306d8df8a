using LitJson;
using UnityEngine;

/// <summary>
/// Result of one completed purchase, which PaymentController passes on.
/// </summary>
public class PurchaseData
{
    public ShopTypes Type;

    public string CurrencyCode;
    public int PriceInMicros;
    public string TransactionID;

    public void ReadDataFromJson(string json)
    {
    }
}
