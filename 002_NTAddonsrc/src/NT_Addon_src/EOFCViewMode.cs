/*
 * Nine display modes for the order-flow view, covering bid/ask layouts, delta and delta percent,
 * several volume colorings and a volume histogram; each member's label sits in its Description
 * attribute.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// EOFC view mode.
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EOFCViewMode
	{
		[Description("Bid x Ask")]
		BidAsk,
		[Description("Bid/Ask ladder")]
		BidAskLadder,
		[Description("Bid/Ask + histogram")]
		BidAskHistogram,
		[Description("Delta")]
		Delta,
		[Description("Delta %")]
		DeltaPercent,
		[Description("Graduated volume")]
		GraduatedVolume,
		[Description("Delta coloured volume")]
		DeltaColouredVolume,
		[Description("High/low volume")]
		HighLowVolume,
		/// <summary>
		/// This is the last member, with implicit value 8.
		/// </summary>
		[Description("Volume histogram")]
		VolumeHistogram
	}
