/*
 * Holds one session's span, bar range and aggregate volume and statistics arrays. ToString reports
 * only the start and end times, shown in local time, and the first and last bar.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace cWBlEhZ
{
	public class SessionProfile
	{
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// ToLocalTime treats Utc and Unspecified values as UTC and returns Local values
			// unchanged, so StartTime and EndTime print correctly only if they are stored as UTC.
			stringBuilder.AppendFormat(" StartTime: {0}\r\n", StartTime.ToLocalTime());
			stringBuilder.AppendFormat("   EndTime: {0}\r\n", EndTime.ToLocalTime());
			stringBuilder.AppendFormat("      Bars: {0:0}-{1:0}\r\n", FirstBar, LastBar);
			return stringBuilder.ToString();
		}

		public SortedList<int, long[]> BarVolumes = new SortedList<int, long[]>();

		public long[] BidAskVolume = new long[2];

		public DateTime StartTime;

		public DateTime EndTime;

		public int FirstBar;

		public int LastBar;

		public long[] Counts = new long[3];

		public long[] Statistics = new long[5];

		public long[] DeltaRange = new long[2];

		public long[] ExtraStatistics = new long[5];

		public SortedList<double, long[]> PriceLevels;

		public double Value1;

		public double Value2;
	}
}
