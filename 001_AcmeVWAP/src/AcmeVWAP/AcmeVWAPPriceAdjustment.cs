/// <summary>
/// Two price adjustment choices: None, or NearestPrice.
/// </summary>
public enum AVWAPPriceAdjustment
{
    None,
    NearestPrice
}
