using System.ComponentModel;

[TypeConverter(typeof(ukCQMx.UjNXzNy))]
public enum EFIBOIBMode
{
    [Description("Custom")] FIBOCustom,
    [Description("Martin Hale")] FIBOBelnodex,
    [Description("Peter Stone")] FIBOSoltaza
}
