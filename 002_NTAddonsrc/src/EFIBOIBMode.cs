using System.ComponentModel;

[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
public enum EFIBOIBMode
{
    [Description("Custom")] FIBOCustom,
    [Description("Martin Hale")] FIBOBelnodex,
    [Description("Peter Stone")] FIBOSoltaza
}
