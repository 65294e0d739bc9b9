using System.Collections.Generic;
using System.Drawing;
using uzLbxZ;

namespace ProfileBase
{
	/// <summary>
	/// The pack's constants under the names Market Profile Plus reads; uzLbxZ.PackGlobals holds them.
	/// </summary>
	public static class MPConstants
	{
		public static string[] IndicatorNames { get { return PackGlobals.IndicatorsNames; } }

		/// <summary>
		/// Index of Market Profile Plus in IndicatorNames, and its product in the licence.
		/// </summary>
		public static byte MarketProfilePlusId { get { return PackGlobals.MarketProfilePlus; } }

		/// <summary>
		/// Colours of the TPO letters, one after the other.
		/// </summary>
		public static List<Color> TPOColors { get { return PackGlobals.DefaultColors; } }

		/// <summary>
		/// The TPO letters, one after the other.
		/// </summary>
		public static string DefaultTPOChars { get { return PackGlobals.charsAvailable; } }
	}
}
