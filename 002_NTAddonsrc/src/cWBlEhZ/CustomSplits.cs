using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace cWBlEhZ
{
	/// <summary>
	/// Sorted collection of custom session splits.
	/// </summary>
	[XmlRoot(IsNullable=false)]
	public class sZBkDZ : List<CustomSessionSplit>
	{
		public string Description;

		public sZBkDZ() {}

		/// <summary>
        /// Adds a new Session Split to the collection.
		/// </summary>
		/// <param name="begin">Start time of the split</param>
		/// <param name="end">End time of the split</param>
		/// <param name="name">Name of the split</param>
		public void AddSplit(DateTime begin, DateTime end, string name)
		{
			Add(new CustomSessionSplit(begin, end, name));
			// Every add re-sorts and merges, so the list stays ordered by Begin with no overlaps.
			SortAndMerge();
		}
		
		public void SortAndMerge()
		{
			if (Count < 2) return;
			
			// The comparison is created once and shared by all instances.
			if (null == comparison) {
				comparison = new Comparison<CustomSessionSplit>(CompareByBegin);
            }
            // List.Sort is unstable, so splits with equal Begin may end up in either order.
            Sort(comparison);

			// take care for overlapping sessions
			int i = 0;
			while(i < Count -1) {
				CustomSessionSplit a	= this[i];
				CustomSessionSplit b	= this[i+1];
				// Strict comparison: a split ending exactly when the next begins stays separate.
				if (a.End > b.Begin) {
					// enlarge the first item's end time to become the second item's end time. 
					a.End	= b.End > a.End ? b.End : a.End;
					// The merged split takes the later split's name, e.g. [09:00-12:00] and
					// [11:00-14:00] become one [09:00-14:00] split named after the second.
					a.Name	= b.Name;
					RemoveAt(i+1);
				} else {
					// Advance only when nothing was merged, because the enlarged split may also
					// overlap the one after it.
					i++;
				}
			}
		}
		
		/// <summary>
        /// Debug print info method.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Count; i++) {
				sb.AppendFormat(
					"CustomSessionSplit [{0}]:\r\n" +
					"  Name={1}\r\n" +
					"  Begin={2}\r\n" +
					"  End={3}\r\n",
					i,
					this[i].Name, this[i].BeginXml, this[i].EndXml);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Implements the compare method to be used at instantiation time.
		/// </summary>
		private static int CompareByBegin(CustomSessionSplit a, CustomSessionSplit b)
		{
			return a.Begin.CompareTo(b.Begin);
		}
		
		private static Comparison<CustomSessionSplit> comparison = null;
	}
}
