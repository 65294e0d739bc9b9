namespace NinjaTrader.Indicator
{
	using System;
	using System.Drawing;

	public static class AcmeColor
	{
		/// <summary>
		/// The color with the given opacity, kept within 0 - 255.
		/// </summary>
		public static Color Create(int alpha, Color color)
		{
			return Color.FromArgb(Math.Max(0, Math.Min(255, alpha)), color);
		}
	}
}
