using System.Drawing;
using MarketProfitPack.Utility;

namespace ProfileSerialization
{
	/// <summary>
	/// Colours saved as text in the indicator's settings; MarketProfitPack.Utility.ColorEx does the work.
	/// </summary>
	public static class ColorSerializer
	{
		public static string ToText(Color color)
		{
			return ColorEx.ToString(color);
		}

		public static Color FromText(string text)
		{
			return ColorEx.Parse(text);
		}
	}

	/// <summary>
	/// Pens saved as text in the indicator's settings; MarketProfitPack.Utility.PenEx does the work.
	/// </summary>
	public static class PenSerializer
	{
		public static string ToText(Pen pen)
		{
			return PenEx.ToString(pen);
		}

		public static Pen FromText(string text)
		{
			return PenEx.Parse(text);
		}
	}
}
