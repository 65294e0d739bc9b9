/*
 * Holds order flow totals and renders them as text: one line per price level, followed by ask, bid
 * and delta totals and the delta range. PriceBarProfile adds the bar's open, close, high and low
 * and prints them above the inherited text.
 */
using System.Collections.Generic;
using System.Text;

namespace uzLbxZ
{
	public class OrderFlowProfile
	{
		public long[]					Volume = new long[2],	// 0|Bid+1|Ask
										DeltaRange	= new long[2],	// 0|Min+1|Max
										Counters	= new long[6];

		public double[]					Levels	= new double[5];

		/// <summary>
		/// Keyed by price in ascending order. ToString reads indexes 0 to 2 of each array, so every
		/// value needs at least three elements. The list starts null and must be assigned before
		/// ToString is called.
		/// </summary>
		public System.Collections.Generic.SortedList<double, long[]>	PriceLevels;

		public override string ToString()
		{
			System.Text.StringBuilder	stringB = new System.Text.StringBuilder();

			double	price;

			foreach(double d in PriceLevels.Keys)
			{
				price = d;

				// Each line reads like "[1.2345]   120 x 80    | 40". The price prints first even
				// though it is argument 3.
				stringB.AppendFormat(
									"[{3:0.0000}] {0,5:0} x {1,-5:0} | {2:0}\r\n",
									PriceLevels[price][0],
									PriceLevels[price][1],
									PriceLevels[price][2],
									price);
            }

			stringB.AppendFormat("   Ask Volume: {0:0}\r\n", Volume[1]);
            stringB.AppendFormat("   Bid Volume: {0:0}\r\n", Volume[0]);
            // Delta is ask minus bid, so 500 ask and 420 bid prints 80.
            stringB.AppendFormat("        Delta: {0:0}\r\n", Volume[1] - Volume[0]);
            stringB.AppendFormat("    Max Delta: {0:0}\r\n", DeltaRange[1]);
            stringB.AppendFormat("    Min Delta: {0:0}\r\n", DeltaRange[0]);

			return stringB.ToString();
		}
	}
	public class PriceBarProfile: OrderFlowProfile
	{
		public double			Open,
								Close,
								Low,
								High;

		public override string ToString()
		{
			return string.Format("O: {0:0.0000}\r\nC: {1:0.0000}\r\nH: {2:0.0000}\r\nL: {3:0.0000}\r\n{4}", Open, Close, High, Low, base.ToString());
		}
	}
}
