/*
 * Picks the basis for the value-area calculation: VWAP, TPO or volume.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EVACalculation
	{
		/// <summary>
		/// Value 0, so it is the default.
		/// </summary>
		[Description("VWAP")]
		VWAP,
		[Description("TPO")]
		TPO,
		[Description("Volume")]
		Volume
	}
