/*
 * How volume at price is plotted alongside VWAP: not at all, or as a histogram, a hologram, a
 * filled hologram or bars.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EVWAPVolumeAtPricePlotMode
	{
		/// <summary>
		/// Value 0, so a default instance plots nothing.
		/// </summary>
		[Description("None")]
		None,
		[Description("Histogram")]
		Histogram,
		[Description("Hologram")]
		Hologram,
		[Description("Filled hologram")]
		FilledHologram,
		[Description("Bars")]
		Bars,
	}
