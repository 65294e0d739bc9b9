namespace NinjaTrader.Indicator
{
    /// <summary>
    /// Categories of the pack's indicators, by index into Names.
    /// </summary>
    public static class IndicatorCategories
    {
        public const byte Visual = 0;

        public static readonly string[] Names = { "Visual" };
    }
}
