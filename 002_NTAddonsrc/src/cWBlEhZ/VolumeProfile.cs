/*
 * Holds per-price volume arrays plus bid/ask totals and a delta range, and renders them as text
 * with one price level per line followed by the totals.
 */
using System.Collections.Generic;
using System.Text;

namespace cWBlEhZ
{
	public class VolumeProfile
	{
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// PriceLevels has no initializer, so it must be assigned before ToString runs. Each
			// value needs at least three entries, printed as first x second | third.
			foreach (double num in PriceLevels.Keys)
			{
				double num2 = num;
				stringBuilder.AppendFormat("[{3:0.0000}] {0,5:0} x {1,-5:0} | {2:0}\r\n", new object[]
				{
					PriceLevels[num2][0],
					PriceLevels[num2][1],
					PriceLevels[num2][2],
					num2
				});
			}
			stringBuilder.AppendFormat("   Ask Volume: {0:0}\r\n", BidAskVolume[1]);
			stringBuilder.AppendFormat("   Bid Volume: {0:0}\r\n", BidAskVolume[0]);
			// Delta is ask minus bid. For example, ask 1200 and bid 900 print as 300.
			stringBuilder.AppendFormat("        Delta: {0:0}\r\n", BidAskVolume[1] - BidAskVolume[0]);
			stringBuilder.AppendFormat("    Max Delta: {0:0}\r\n", DeltaRange[1]);
			stringBuilder.AppendFormat("    Min Delta: {0:0}\r\n", DeltaRange[0]);
			return stringBuilder.ToString();
		}

		public long[] BidAskVolume = new long[2];

		public long[] DeltaRange = new long[2];

		public SortedList<double, long[]> PriceLevels;

		public long[] Statistics = new long[6];

		public double[] PriceStatistics = new double[5];
	}
}
