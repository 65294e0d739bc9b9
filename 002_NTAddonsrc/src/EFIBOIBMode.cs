/*
 * Offers a custom setting plus two presets, each displayed through its Description text.
 */
using System.ComponentModel;

[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
public enum EFIBOIBMode
{
    [Description("Custom")] Manual,
    [Description("Martin Hale")] FIBOTurek,
    [Description("Peter Stone")] FIBODvorak
}
