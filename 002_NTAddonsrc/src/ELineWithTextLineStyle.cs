/*
 * Dash patterns available for a drawn line, each displayed through its Description text.
 */
using System.ComponentModel;

[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
public enum ELineWithTextLineStyle
{
    [Description("Solid")] Solid,
    [Description("Dash")] Dash,
    [Description("Dot")] Dot,
    [Description("Dot & dash")] DotDash
}
