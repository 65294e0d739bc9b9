/*
 * Maps a number to a colour by linear interpolation along a fixed six-colour scale, built once in
 * the static constructor. GetColor splits 0..1 into equal segments, one for each pair of
 * neighbouring colours, and blends the red, green and blue channels within the segment the value
 * falls in. Values below 0 give the first colour, and values at or above the end of the scale give
 * the last.
 */
namespace uhzeuky
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 將 0 到 1 之間的數值對應到黑、藍、青、綠、黃、紅的漸層顏色。
	/// </summary>
	public static class HeatColorMap
	{
		static HeatColorMap()
		{
			if (colors == null)
			{
				colors = new System.Collections.Generic.List<System.Drawing.Color>(6);
			}
			colors.Add(System.Drawing.Color.Black);
			colors.Add(System.Drawing.Color.Blue);
			colors.Add(System.Drawing.Color.Cyan);
			colors.Add(System.Drawing.Color.Green);
			colors.Add(System.Drawing.Color.Yellow);
			colors.Add(System.Drawing.Color.Red);
		}

		/// <summary>
		/// 傳回漸層中指定位置的顏色（0 為黑色，1 以上為紅色）。
		/// </summary>
		/// <param name="value"> Double, 代表位置（比例），範圍 0.0 到 1.0；小於 0 時傳回第一個顏色。</param>
		/// <returns>Color</returns>
		public static System.Drawing.Color GetColor(double value)
		{
			if (colors.Count == 0)
			{
				return System.Drawing.Color.White;
			}
			if (value < 0.0)
			{
				return colors[0];
			}
			// With six colours each segment is 0.2 wide. For example, value 0.5 stops the loop at
			// i = 3 with limit near 0.6, so Cyan is blended into Green with ratio 1 - (0.6 - 0.5)
			// / 0.2 = 0.5.
			double step = 1.0 / (colors.Count - 1);
			double limit = 0.0;
			int i;
			for (i = 1; i < colors.Count; i++)
			{
				limit += step;
				if (value < limit)
				{
					break;
				}
			}
			// The loop runs past the end only when value is not below the final limit (about 1.0
			// after repeated addition), so such values give Red.
			if (i >= colors.Count)
			{
				return colors[colors.Count - 1];
			}
			var fromColor = colors[Math.Max(0, i - 1)];
			var toColor = colors[i];
			double ratio = 1.0 - (limit - value) / step;
			// Ratio stays within 0..1 here, so each channel stays within 0..255; the int cast
			// truncates, and the three-argument FromArgb gives an opaque colour.
			return System.Drawing.Color.FromArgb((int)((toColor.R - fromColor.R) * ratio + fromColor.R), (int)((toColor.G - fromColor.G) * ratio + fromColor.G), (int)((toColor.B - fromColor.B) * ratio + fromColor.B));
		}

		private static List<System.Drawing.Color> colors;
	}
}
