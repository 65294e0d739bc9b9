using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// Where to draw the bracket highlighting single prints.
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EMPPSinglesMode
	{
		/// <summary>
		/// Inside is value zero, so an unset field defaults to it rather than to Disabled.
		/// </summary>
		[Description("Bracket on left")]
		Inside,
		[Description("Bracket on right")]
		BracketRight,
		[Description("Disabled")]
		Disabled
	}
