using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// How to treat trades based on whether the size is above or below the threshold.
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum ETradeFilterMode
	{
		/// <summary>
		/// None is the zero value, so a freshly created setting starts with no size filtering
		/// selected.
		/// </summary>
		[Description("None")]
		None,
		[Description("Only larger than")]
		OnlyLargerThan,
		[Description("Only smaller than")]
		OnlySmallerThan
	}
