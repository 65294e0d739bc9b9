// Stand-ins for the LT pack vendor's licence service (licence manager and licence-server client), which cannot be had:
// every check is refused. The older LT code (LT_Base, EvdaNia's Settings.LicMan) names the same licence manager
// LicenseManager.
using System;

namespace LbzTOk
{
	/// <summary>Licence manager: holds the user code made from the machine key; no product is ever licensed.</summary>
	public class iGncm
	{
		public iGncm(string licenseDirectory, string machineKey)
		{
			UserCode = machineKey;
		}

		/// <summary>The code the user sends to the vendor to get an activation key.</summary>
		public string UserCode { get; private set; }

		/// <summary>Is any licence valid? Refused.</summary>
		public bool UHBtJKy()
		{
			return false;
		}

		/// <summary>Is the product licensed on the date? Refused, online or not.</summary>
		public bool XXTkmV(byte product, DateTime date, bool online)
		{
			return false;
		}
	}

	/// <summary>Licence-server client: the server answers that the licence is not valid.</summary>
	public class pMcdcu
	{
		public event Action<bool> CheckLicense;

		public void UcZoPby()
		{
			if (CheckLicense != null) CheckLicense(false);
		}
	}
}

/// <summary>The licence manager under its older name (Settings.LicMan): AAQzqY is iGncm's XXTkmV, refused.</summary>
public class LicenseManager : LbzTOk.iGncm
{
	public LicenseManager(string licenseDirectory) : base(licenseDirectory, string.Empty)
	{
		LicenseFilePath = System.IO.Path.Combine(string.IsNullOrEmpty(licenseDirectory) ? NinjaTrader.Cbi.Core.UserDataDir : licenseDirectory, "MarketProfitPack.lic");
	}

	/// <summary>Where the licence key file would be kept.</summary>
	public string LicenseFilePath { get; private set; }

	/// <summary>Is the product licensed on the date? Refused, online or not.</summary>
	public bool AAQzqY(byte product, DateTime date, bool online)
	{
		return XXTkmV(product, date, online);
	}
}
