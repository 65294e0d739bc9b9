/*
 * Picks how each trade is given a side for delta; ticks-count mode also counts every trade as one
 * unit.
 */
using System.ComponentModel;

[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
public enum EDeltaCalculationMode
{
    [Description("Up/Down tick")] UpDownTick,
    [Description("Bid/Ask")] BidAsk,
    [Description("Ticks count")] TicksCount
}
