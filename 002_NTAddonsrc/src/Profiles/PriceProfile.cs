/*
 * A price range given by Low and High, plus primary and secondary level maps keyed by price with
 * long values.
 */
using System.Collections.Generic;

namespace Profiles
{
	public class PriceProfile
	{
		public double Low = double.MaxValue;

		public double High = double.MinValue;

		public SortedList<double, long> PrimaryLevels;

		public SortedList<double, long> SecondaryLevels;

		public PriceProfile(double low, double high, SortedList<double, long> primaryLevels, SortedList<double, long> secondaryLevels)
		{
			// These assignments replace the MaxValue and MinValue initializers.
			Low = low;
			High = high;
			PrimaryLevels = primaryLevels;
			SecondaryLevels = secondaryLevels;
		}
	}
}
