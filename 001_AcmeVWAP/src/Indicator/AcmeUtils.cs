namespace NinjaTrader.Indicator
{
	using System;
	using System.IO;
	using System.Media;
	using NinjaTrader.Cbi;

	/// <summary>
	/// Shared helpers of the Acme indicators.
	/// </summary>
	public static class AcmeUtils
	{
		/// <summary>
		/// The folder NinjaTrader keeps its alert sounds in.
		/// </summary>
		public static string SoundsFolder
		{
			get { return Path.Combine(Core.InstallDir, "sounds"); }
		}

		/// <summary>
		/// Number of decimals needed to show prices of the tick size: 0.25 gives 2, 1 gives 0.
		/// </summary>
		public static int DecimalsForTickSize(double tickSize)
		{
			int decimals = 0;
			for (double t = tickSize; decimals < 10 && Math.Abs(t - Math.Round(t)) > 1e-9; t *= 10)
				decimals++;
			return decimals;
		}

		/// <summary>
		/// Plays the named sound file from the sounds folder; "None", an empty name or a missing file plays nothing.
		/// </summary>
		public static void SoundOff(string soundFile)
		{
			if (string.IsNullOrEmpty(soundFile) || soundFile == "None")
				return;
			try
			{
				string path = Path.Combine(SoundsFolder, soundFile);
				if (File.Exists(path))
					new SoundPlayer(path).Play();
			}
			catch (Exception)
			{
				// an alert sound that cannot be played must not stop the indicator
			}
		}
	}
}
