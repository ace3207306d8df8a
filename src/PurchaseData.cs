/*
 * Carries one finished purchase from ShopController to its listeners: the item type, the order id,
 * and the price as a currency code plus micros.
 */
using LitJson;
using UnityEngine;

public class PurchaseData
{
    public ShopTypes Type;

    public string CurrencyCode;
    public int PriceInMicros;
    public string TransactionID;

    /// <summary>
    /// Reads the store's SKU details, e.g. {"price_amount_micros":990000,"price_currency_code":"USD"}.
    /// </summary>
    public void ReadDataFromJson(string json)
    {
        JsonData data = JsonMapper.ToObject(json);
        CurrencyCode = (string)data["price_currency_code"];
        // Micros are millionths of the currency unit, so 990000 means 0.99.
        PriceInMicros = (int)data["price_amount_micros"];
    }
}
