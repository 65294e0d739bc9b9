/*
 * Scope of indicators a choice applies to, from only this one up to all, matched by settings, type
 * or instrument.
 */
using System.ComponentModel;

[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
public enum ELineWithTextVisibility
{
    [Description("Only this indicator")] OnlyThisIndicator,
    [Description("All with this settings")] AllWithThisSettings,
    [Description("All of this type")] AllOfThisType,
    [Description("All with this instrument")] AllWithThisInstrument,
    [Description("All")] All
}
