using System;

namespace ProfileBase
{
	/// <summary>
	/// One TPO of Market Profile Plus: the unit bars of one TPO period of a session. It is a cWBlEhZ.VPSlot (start of
	/// the period in time, open, close, high, low, volume, volume by price in prices, first and last unit bar in
	/// startBar and endBar) under the names Market Profile Plus reads.
	/// </summary>
	public class TPOPoint : cWBlEhZ.VPSlot
	{
		/// <summary>
		/// End of the TPO period (UTC), as NinjaTrader stamps its bars.
		/// </summary>
		public DateTime Time = DateTime.MinValue;

		/// <summary>
		/// The first TPO of a trading session.
		/// </summary>
		public bool IsFirstOfSession;

		/// <summary>
		/// Number of the TPO period since the session began: the letter of the TPO by time.
		/// </summary>
		public int TimeIndex { get { return index; } set { index = value; } }

		public double OpenPrice { get { return open; } set { open = value; } }

		public double ClosePrice { get { return close; } set { close = value; } }
	}
}
