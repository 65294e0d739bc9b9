/*
 * A plain data record for one bar: time, OHLC prices, volume, an index, and three general-purpose
 * values and flags.
 */
namespace uzLbxZ
{
	public class ProfileBar
	{
		public System.DateTime	Time	= System.DateTime.MinValue;

		public double			Open;
		public double			Close;
		public double			Low;
		public double			High;

		public double			Value1,
								Value2,
								Value3;
		public long				Volume;

		public int				Index;
		public bool				Flag1,
								Flag2,
								Flag3;
	}
}
