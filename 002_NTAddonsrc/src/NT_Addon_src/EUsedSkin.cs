/*
 * Skin choice with explicit values: none is 0, dark is 1 and light is 2.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EUsedSkin
	{
		/// <summary>
		/// This is the zero value, so a default-initialized EUsedSkin is None.
		/// </summary>
		[Description("None")]
		None = 0,
		[Description("Dark skin")]
		DarkSkin = 1,
		[Description("Light skin")]
		LightSkin = 2
	}
