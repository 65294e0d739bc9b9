/*
 * Holds pack-wide static state: the version string, indicator ids and display names, a default
 * colour list, a thread-safe row counter and the licensing objects. The static constructor sets
 * all of these and creates the iGncm licence manager from the machine string built by licenseKey.
 * It also points LicenseKeyFile.Path at a file in the NinjaTrader user data folder, and subscribes
 * isValid to the pMcdcu instance's CheckLicense event before calling its UcZoPby. Results are
 * passed on through isValid, which raises this class's own CheckLicense event. The activation
 * dialog method saves a newly entered key and reports its check result the same way.
 */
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
		public static event MarketProfitPack.Common.RedrawHandler CheckLicense;

		/// <summary>
		/// Joins the three version numbers with dots; for example, {2, 5, 3} gives "2.5.3".
		/// </summary>
		public static string Version { get { return string.Format("{0}.{1}.{2}", version[0], version[1], version[2]); } }

		public static int NextRowId()
		{
			// Interlocked.Increment keeps ids unique across threads; since rowID starts at 0, the
			// first call returns 1.
			return Interlocked.Increment(ref rowID);
		}

		static PackGlobals()
		{
			// Set version
			version = new int[3] { 2, 5, 3 };

			// Initialize indicators and their colors
			FrequencyDistribution = 0;
			// Each id is the index of its display name in IndicatorsNames; for example,
			// MarketProfile (1) maps to "Order Flow Chart".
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
			// licenseKey() queries hardware and NinjaTrader identifiers here, so the manager is
			// constructed with this machine's identity string.
			licenseManager = new iGncm(NinjaTrader.Cbi.Core.UserDataDir, licenseKey());
			// The file name is appended directly to UserDataDir with no separator inserted.
			LicenseKeyFile.Path = NinjaTrader.Cbi.Core.UserDataDir + "MarketProfitPack.lic";
			lServerManager = new pMcdcu();
			// The handler is attached before UcZoPby runs, so a result raised during that call
			// still reaches isValid.
			lServerManager.CheckLicense += isValid;
			lServerManager.UcZoPby();
		}

		public static bool IsLicenseValid() { return licenseManager.UHBtJKy(); }

		public static bool CheckLicenseByItem(byte ltype, DateTime ldate, bool online) { return licenseManager.XXTkmV(ltype, ldate, online); }

		/// <summary>
		/// Raises CheckLicense directly, relying on the empty handler the static constructor
		/// attaches.
		/// </summary>
		public static void isValid(bool isValid) { CheckLicense(isValid); }

		/// <summary>
		/// Shows the activation dialog; a new key entered there is saved and the licence is checked again.
		/// </summary>
		/// <param name="showWarning">Name the pack as not licensed in the dialog.</param>
		public static void umIqbTy(bool showWarning)
		{
			// When showWarning is false, the dialog receives null instead of the pack name and
			// version.
			using (MarketProfitPack.UI.DlgActivation dialog = new MarketProfitPack.UI.DlgActivation(licenseManager, showWarning ? "Market Profit Pack v." + Version : null))
			{
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					// The entered key is encrypted to LicenseKeyFile.Path, and then the licence is
					// checked again and the result raised through isValid.
					LicenseKeyFile.SaveLicenseKey(dialog.ActivationKey);
					isValid(IsLicenseValid());
				}
			}
		}

		/// <summary>
		/// Builds seven hyphen-joined parts from processor, motherboard, BIOS, disk, OS and
		/// NinjaTrader identifiers, each passed through StringCipher.StripNonAlphanumeric. An empty
		/// result is replaced by the eight-X separator so there are always seven parts; for
		/// example, a missing BIOS serial puts XXXXXXXX in the third slot.
		/// </summary>
		private static string licenseKey()
		{
			string separator = "XXXXXXXX";
			StringBuilder key = new StringBuilder();
			string tmp = string.Empty;

			tmp = StringCipher.StripNonAlphanumeric(HardwareInfo.GetProcessorId());
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			tmp = StringCipher.StripNonAlphanumeric(HardwareInfo.GetMotherboardSerial());
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			tmp = StringCipher.StripNonAlphanumeric(HardwareInfo.GetBiosSerial());
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			tmp = StringCipher.StripNonAlphanumeric(HardwareInfo.GetSystemDiskSignature());
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			tmp = StringCipher.StripNonAlphanumeric(HardwareInfo.GetOsSerial());
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			// 使用 NinjaTrader 的 License Account 作為專屬碼
			tmp = StringCipher.StripNonAlphanumeric(NinjaTrader.Cbi.License.Id);
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);
			// 使用 NinjaTrader 的 機碼作為專屬碼
			tmp = StringCipher.StripNonAlphanumeric(NinjaTrader.Cbi.License.MachineId);
			key.Append("-");
			key.Append(string.IsNullOrEmpty(tmp) ? separator : tmp);

			// Upper-casing makes the string independent of the letter case reported by each
			// source.
			return key.ToString().ToUpper();
		}

		public static byte FrequencyDistribution;
		public static byte MarketProfile;
		public static byte VWAPMarketProfile;
		public static byte MarketProfilePlus;
		public static byte PriceAction;

		/// <summary>
		/// Filled with twelve colours in the static constructor.
		/// </summary>
		public static List<System.Drawing.Color> DefaultColors;
		public static string[] IndicatorsNames;

		public static string charsAvailable;
		private static int rowID;

		private static iGncm licenseManager;
		private static pMcdcu lServerManager;
		/// <summary>
		/// Starts at DateTime.MinValue; it is set twice in the static constructor.
		/// </summary>
		public static DateTime lastActivationCheckTime;
		private static int[] version;
	}
}
