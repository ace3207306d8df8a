/*
 * Offer kinds: None is -1, Novice 0, HalfPrice 1, Double 2.
 */
namespace TellaVio
{
public enum OfferType
{
    None = -1,
    Novice = 0,
    HalfPrice,
    Double
}
}
