using System.ComponentModel;

[TypeConverter(typeof(ukCQMx.UjNXzNy))]
public enum ELineWithTextLineStyle
{
    [Description("Solid")] Solid,
    [Description("Dash")] Dash,
    [Description("Dot")] Dot,
    [Description("Dot & dash")] DotDash
}
