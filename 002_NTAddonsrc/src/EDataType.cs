/*
 * Chooses the data resolution a profile is built from; each value's Description supplies its
 * display text.
 */
using System.ComponentModel;

[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
public enum EDataType
{
    [Description("Tick (may be slow)")]
    Tick,
    [Description("Minute (recommended)")]
    Minute,
    [Description("End of Day (month/yearly profiles)")]
    EndOfDay
}
