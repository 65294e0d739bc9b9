namespace NinjaTrader.Indicator
{
	using System;

	public static class AcmeVersion
	{
		/// <summary>
		/// The version of the assembly that holds the indicator or study.
		/// </summary>
		public static string ForType(Type type)
		{
			return type.Assembly.GetName().Version.ToString();
		}
	}
}
