/*
 * Adds a bar's open, close, high and low to the volume profile and prints them to four decimals
 * ahead of the inherited profile text.
 */
namespace cWBlEhZ
{
	public class BarProfile : VolumeProfile
	{
		public override string ToString()
		{
			return string.Format("O: {0:0.0000}\r\nC: {1:0.0000}\r\nH: {2:0.0000}\r\nL: {3:0.0000}\r\n{4}", new object[]
			{
				Open,
				Close,
				High,
				Low,
				base.ToString()
			});
		}

		public double Open;

		public double Close;

		public double Low;

		public double High;
	}
}
