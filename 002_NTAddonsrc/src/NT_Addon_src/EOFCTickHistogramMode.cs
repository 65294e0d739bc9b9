/*
 * Picks how the tick histogram is drawn: split into bid and ask, or as a heat map.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// Volume histogram display mode.
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EOFCTickHistogramMode
	{
		/// <summary>
		/// Value 0, so it is the default.
		/// </summary>
		[Description("Bid/Ask")]
		BidAsk,
		[Description("Heat map")]
		HeatMap
	}
