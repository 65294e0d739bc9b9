using System.Drawing;
using uhzeuky;

namespace ProfileHelpers
{
	/// <summary>
	/// Colours of Market Profile Plus; the heat map is uhzeuky.HeatColorMap.
	/// </summary>
	public static class ColorHelper
	{
		/// <summary>
		/// Colour of a value from 0 to 1 on the heat map.
		/// </summary>
		public static Color GetHeatMapColor(double value)
		{
			return HeatColorMap.GetColor(value);
		}
	}
}
