// Stand-in for Acme Market Analytics' licence service, which cannot be had: it always refuses.
namespace NinjaTrader.Indicator
{
	public static class L2Cache
	{
		public static string Summary
		{
			get { return "No licence: the Acme licence service is not available on this machine."; }
		}

		/// <summary>Asks the licence service for the product; refused, so refID stays as it is (0: not licensed).</summary>
		public static bool Try(Indicator indicator, int product, ref long refID)
		{
			return false;
		}
	}
}
