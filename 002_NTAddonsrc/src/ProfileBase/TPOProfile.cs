using System;
using System.Collections.Generic;

namespace ProfileBase
{
	/// <summary>
	/// One session profile of Market Profile Plus. It is a cWBlEhZ.VPSession (TPOs by price in tpomap, volume by price in
	/// volumes, TPO count by price in tpos, POC and value area per EVACalculation, range, IB range, rotation factor)
	/// under the names Market Profile Plus reads, with the mean, the singles and the largest volume at a price.
	/// </summary>
	public class TPOProfile : cWBlEhZ.VPSession
	{
		public TPOProfile()
		{
			tpomap = new TPOMap();
			volumes = new SortedList<double, long>();
			tpos = new SortedList<double, long>();
		}

		/// <summary>
		/// Indices (in the TPO list) of the TPOs at each price; null for a price without TPOs.
		/// </summary>
		public TPOMap TPOsByPrice { get { return (TPOMap)tpomap; } }

		public SortedList<double, long> VolumeByPrice { get { return volumes; } }

		/// <summary>
		/// Index of the first TPO of the session in the TPO list.
		/// </summary>
		public int FirstIndex { get { return StartSlot; } set { StartSlot = value; } }

		/// <summary>
		/// Index of the last TPO of the session in the TPO list.
		/// </summary>
		public int LastIndex { get { return EndSlot; } set { EndSlot = value; } }

		/// <summary>
		/// Point of control, value area low and high, mean and TPO counts, by EVACalculation.
		/// </summary>
		public double[] POC { get { return pPOC; } }

		public double[] VALow { get { return pValueL; } }

		public double[] VAHigh { get { return pValueH; } }

		public double[] Mean = new double[3];

		public long[] TPOCount { get { return tpoCount; } }

		public long[] TPOCountAbove { get { return tpoPOC; } }

		public long[] TPOCountBelow { get { return tpoSegment; } }

		/// <summary>
		/// Ranges {low, high} of single prints inside the profile.
		/// </summary>
		public List<double[]> Singles = new List<double[]>();

		/// <summary>
		/// Letters drawn in the column of their TPO period instead of side by side.
		/// </summary>
		public bool SplitLetters { get { return splitted; } set { splitted = value; } }

		/// <summary>
		/// No TPO comes after the session's last one.
		/// </summary>
		public bool IsComplete;

		public double Low { get { return low; } set { low = value; } }

		public double High { get { return high; } set { high = value; } }

		public double OpenPrice { get { return open; } set { open = value; } }

		public double ClosePrice { get { return close; } set { close = value; } }

		public double Range { get { return f_range; } set { f_range = value; } }

		public double IBRange { get { return f_iBRange; } set { f_iBRange = value; } }

		public long Volume { get { return volume; } set { volume = value; } }

		public long MaxVolumeAtPrice;

		public int RotationFactor { get { return rotfac; } set { rotfac = value; } }

		/// <summary>
		/// Start of the session's first TPO period (UTC).
		/// </summary>
		public DateTime StartTime { get { return TimeStart; } set { TimeStart = value; } }

		/// <summary>
		/// End of the session's last TPO period (UTC).
		/// </summary>
		public DateTime EndTime { get { return TimeEnd; } set { TimeEnd = value; } }

		/// <summary>
		/// TPO indices by price; a price without TPOs gives null.
		/// </summary>
		public class TPOMap : SortedList<double, List<int>>
		{
			public new List<int> this[double price]
			{
				get
				{
					List<int> tpoIds;
					return TryGetValue(price, out tpoIds) ? tpoIds : null;
				}
				set { base[price] = value; }
			}
		}
	}
}
