/*
 * Holds one profile session's figures: its time span, slot and bar bounds, OHLC, ranges, volume,
 * per-price volume and TPO maps, and three-element VP+ arrays. Other code fills these public
 * fields. ToString only reads them to build a debug dump, and it needs tpos and volumes to be set
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace cWBlEhZ
{
	/// <summary>
    /// 用于定义部分或者完整的VP+Profiles的帮助类，代表白天含有额外数据的Market Profile.
	/// </summary>
	public class VPSession
	{
		/// <summary>
		/// 存储session Bars中第一个可用Bar的时间。
		/// </summary>
		public DateTime					TimeStart	= DateTime.MinValue;
		public DateTime					TimeEnd		= DateTime.MinValue;
		public int						StartSlot	= -1;
		public int						EndSlot		= -1;
		/// <summary>
		/// low starts at double.MaxValue and high at double.MinValue, so a session that never
		/// received a price prints with low above high.
		/// </summary>
		public double					low			= double.MaxValue;
		public double					high		= double.MinValue;

		public double					f_range;	// day range
		public double					f_iBRange;	// initial balance range
		public double					open		= 0;
		public double					close		= 0;
		public double					value;
		public int						rotfac		= 0;
		public long						volume		= 0;
		public bool						splitted	= false;
		public bool						IsValid		= false;	// Flags a Session as Valid or Invalid
		
		public List<double[]>			levels		= new List<double[]>();
        /// <summary>
        /// tpomap may stay null; ToString then leaves out the bracketed index lists.
        /// </summary>
        public SortedList<double, List<int>> tpomap	= null; // keeps track of price redundancies in the profile
        public SortedList<double, long>	volumes		= null;	// Holds the session price assigned volumes
		public SortedList<double, long>	tpos		= null;	// Holds the session price assigned tpo count

		// VPPRofile+-Slot preparations
		public int						startBar	= -1; // Hot-Indices where to begin calculations
		public int						endBar		= -1; // Hot-Indices where to end calculations
		
		// VPProfile+ related values
		public long[]					tpoCount	= new long[3];
		public long[]					tpoPOC		= new long[3];
		public long[]					tpoSegment	= new long[3];
		public double[]					pTotal		= new double[3];
		public double[]					pPOC		= new double[3];
		public double[]					pValueL		= new double[3];
		public double[]					pValueH		= new double[3];
		

		public override string ToString()
		{
			// Placeholder numbers do not follow the printed order: {16}/{17} are startBar/endBar
			// and {18}-{20} are tpoCount, tpoPOC and tpoSegment. Any argument added or moved must
			// keep these indices in step.
			StringBuilder s = new StringBuilder(
				string.Format("SESSION:\r\n" +
				              "      Start: {0:dd.MM.yy HH:mm:ss}\r\n" +
				              "        End: {1:dd.MM.yy HH:mm:ss}\r\n" +
				              "  StartSlot: {2}\r\n" +
				              "    EndSlot: {3}\r\n" +
				              "   StartBar: {16}\r\n" +
				              "     EndBar: {17}\r\n" +
				              "     RotFac: {13:0}\r\n" +
				              "   Splitted: {4}\r\n" +
				              "        TPO: {18:0} [{19:0}/{20:0}]\r\n" +
				              "  --------------------\r\n" +
				              "     High: {6:0.0000}\r\n" +
				              "  VA High: {14:0.0000}\r\n" +
				              "      POC: {12:0.0000}\r\n" +
				              "   VA Low: {15:0.0000}\r\n" +
				              "      Low: {5:0.0000}\r\n" +
				              "     Open: {7:0.0000}\r\n" +
				              "    Close: {8:0.0000}\r\n\r\n" +
				              "   volume: {11:0}\r\n" +
				              "    range: {9:0.0000}\r\n" +
				              "  IBrange: {10:0.0000}\r\n" +
				              "  [\r\n", 
				              TimeStart.ToLocalTime(), TimeEnd.ToLocalTime(),
				              StartSlot, EndSlot, splitted,
				              low, high, open, close, f_range, f_iBRange,
				              volume, pPOC[0], rotfac,
				              pValueH[0], pValueL[0], startBar, endBar,
				              tpoCount[0], tpoPOC[0], tpoSegment[0]
				));
			// tpos keys drive the loop, so tpos must not be null. volumes and any non-null tpomap
			// must hold every such price, or the indexer throws KeyNotFoundException.
			foreach (double key in tpos.Keys) {
				double price = key;
				s.AppendFormat("    {0:0.0000}: volume={1:0} C({2:0})",
				               price, volumes[price], tpos[price]);

				// Append additional TPO+ data if available
				if (tpomap != null) {
					s.Append(" [");
					for (int i = 0; i < tpomap[price].Count; i++) {
						// A comma follows every entry but the last, so a list of 3, 7 and 9 prints
						// as [3,7,9].
						s.Append(string.Format("{0}{1}", 
						                       tpomap[price][i], 
						                       i == tpomap[price].Count -1 ? "" : ","));
					}
					s.Append("]");
				}
				
				s.Append("\r\n");
			}
			s.Append("  ]");
						
			return s.ToString();
		}
	}
}
