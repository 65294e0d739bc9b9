// Stand-in for NinjaTrader 7 (NinjaTrader.Gui.Design): property-grid attributes and colour serialisation.
using System;
using System.Drawing;

namespace NinjaTrader.Gui.Design
{
	[AttributeUsage(AttributeTargets.All)]
	public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
	{
		public DisplayNameAttribute(string displayName) : base(displayName) { }
	}

	public static class SerializableColor
	{
		public static string ToString(Color color)
		{
			return color.IsNamedColor ? color.Name : color.ToArgb().ToString();
		}

		public static Color FromString(string value)
		{
			int argb;
			return int.TryParse(value, out argb) ? Color.FromArgb(argb) : Color.FromName(value);
		}
	}
}
