namespace uzLbxZ
{
	using global::LbzTOk;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Text;
	using System.Threading;
	using NinjaTrader.Cbi;

	public static class PackGlobals
	{
		public static event ukCQMx.Xbtouzy CheckLicense;

		public static string Version { get { return string.Format("{0}.{1}.{2}", version[0], version[1], version[2]); } }

		public static int NextRowId()
		{
			Interlocked.Increment(ref rowID);
			return rowID;
		}

		static PackGlobals()
		{
			// Set version
			version = new int[3] { 2, 5, 3 };

			// Initialize indicators and their colors
			FrequencyDistribution = 0;
			MarketProfile = 1;
			VWAPMarketProfile = 2;
			MarketProfilePlus = 3;
			PriceAction = 4;
			IndicatorsNames = new string[5] { "DivDelta", "Order Flow Chart", "VWAP Market Profile", "Market Profile Plus", "Price Action" };
			lastActivationCheckTime = DateTime.MinValue;
			licenseManager = null;
			lServerManager = null;
			DefaultColors = new List<Color>();
			charsAvailable = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
			rowID = 0;

			DefaultColors.Add(Color.DarkBlue);
			DefaultColors.Add(Color.DarkRed);
			DefaultColors.Add(Color.DarkGreen);
			DefaultColors.Add(Color.Brown);
			DefaultColors.Add(Color.DarkGray);
			DefaultColors.Add(Color.Green);
			DefaultColors.Add(Color.DeepPink);
			DefaultColors.Add(Color.Purple);
			DefaultColors.Add(Color.Red);
			DefaultColors.Add(Color.DarkOliveGreen);
			DefaultColors.Add(Color.Blue);
			DefaultColors.Add(Color.DarkViolet);

			// 實作授權
			CheckLicense += (bool valid) => { };
			lastActivationCheckTime = DateTime.MinValue;
			licenseManager = new iGncm(NinjaTrader.Cbi.Core.UserDataDir, licenseKey());
			lServerManager = new pMcdcu();
			lServerManager.CheckLicense += isValid;
			lServerManager.UcZoPby();
		}

		public static bool IsLicenseValid() { return licenseManager.UHBtJKy(); }

		public static bool CheckLicenseByItem(byte ltype, DateTime ldate, bool online) { return licenseManager.XXTkmV(ltype, ldate, online); }

		public static void isValid(bool isValid) { CheckLicense(isValid); }

		private static string licenseKey()
		{
			string separator = "XXXXXXXX";
			StringBuilder key = new StringBuilder();
			string tmp = string.Empty;

			tmp = uTmEXWy.UVccJDy(pitcmEy.XadGmh());
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			tmp = uTmEXWy.UVccJDy(pitcmEy.LLuLoRy());
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			tmp = uTmEXWy.UVccJDy(pitcmEy.ufpcUC());
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			tmp = uTmEXWy.UVccJDy(pitcmEy.UZqDrgy());
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			tmp = uTmEXWy.UVccJDy(pitcmEy.peOevu());
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			// 使用 NinjaTrader 的 License Account 作為專屬碼
			tmp = uTmEXWy.UVccJDy(NinjaTrader.Cbi.License.Id);
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);
			// 使用 NinjaTrader 的 機碼作為專屬碼
			tmp = uTmEXWy.UVccJDy(NinjaTrader.Cbi.License.MachineId);
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			return key.ToString().ToUpper();
		}

		public static byte FrequencyDistribution;
		public static byte MarketProfile;
		public static byte VWAPMarketProfile;
		public static byte MarketProfilePlus;
		public static byte PriceAction;

		public static List<System.Drawing.Color> DefaultColors;
		public static string[] IndicatorsNames;

		public static string charsAvailable;
		private static int rowID;

		private static iGncm licenseManager;
		private static pMcdcu lServerManager;
		public static DateTime lastActivationCheckTime;
		private static int[] version;
	}
}
