using System.ComponentModel;

[TypeConverter(typeof(ukCQMx.UjNXzNy))]
public enum EDeltaCalculationMode
{
    [Description("Up/Down tick")] UpDownTick,
    [Description("Bid/Ask")] BidAsk,
    [Description("Ticks count")] TicksCount
}
