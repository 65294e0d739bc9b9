/*
 * Choices for coloring bars: IB colors, either of two value-area color sets, or off; each member
 * carries its label in a Description attribute.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

	/// <summary>
	/// The TypeConverter attribute routes conversion of these values to and from text through
	/// Utilities.DescriptionEnumConverter.
	/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EMPPColoredBarsMode
	{
		[Description("IB colors")]
		IB,
		[Description("Value Area #1 colors")]
		VA1,
		[Description("Value Area #2 colors")]
		VA2,
		[Description("Disabled")]
		Disabled
	}
