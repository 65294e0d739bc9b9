/*
 * Holds process-wide static values shared across the add-on: indicator display names, byte flag
 * constants, a mask table, token strings, a version string and an id counter. It also provides a
 * helper that appends timestamped lines to a trace file. Every field is public and mutable except
 * the counter, which only NextId reads and advances.
 */
using System;
using System.IO;
using System.Windows.Forms;

using cWBlEhZ;
using NinjaTrader.Cbi;

/// <summary>
/// The settings class provides access to important global settings and constants.
/// </summary>
public static class Settings
{
	#region Private fields
    /// <summary>
    /// Backing value for NextId; starts at 0.
    /// </summary>
    private static int counter = 0;
    #endregion

	#region Enumerations and Constants
	public static int
		oflInitiator    = 1;

	public static string[] IndicatorNames = { "DivDelta", "Order Flow Chart", "VWAP Market Profile", "Market Profile Plus" };

	public static byte ALL		= 0x00;
	public static byte OFC		= 0x01;
    public static byte LICINIT = 0x02;
	public static byte MPLINIT	= 0x03;

	/// <summary>
	/// The License bit masks
	/// </summary>
	public static byte[] Licences = {0x01, 0x02, 0x04, 0x08 };
	
	#region Encryption

	public static string
		EncryptString = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
		
	public static string
		encryptionToken = "@",
		dnkeyToken = "#";

	
	public static DateTime CutoffDate = new DateTime(2022, 9, 30);
	public static LicenseManager LicMan = new LicenseManager(string.Empty);
	#endregion
	#endregion

	#region Public properties

	/// <summary>
	/// Returns the current version number in Short form A.B.C
	/// </summary>
    public static int verMajor = 2, verMinor = 4, verMicro = 8;
    /// <summary>
    /// Built from the three fields on each read, so 2, 4 and 8 give "2.4.8".
    /// </summary>
    public static string Version
    {
        get
        {
            return $"{verMajor}.{verMinor}.{verMicro}";
        }
    }
    #endregion

    public static int NextId()
    {
        // Post-increment returns the value before advancing, so the first call yields 0 and the
        // next yields 1.
        return counter++;
    }

    /// <summary>
    /// Global log message helper function
    /// </summary>
	public static void LogToFile(string message)
	{
		// Any failure, such as a missing trace folder or a locked file, is swallowed, so logging
		// never throws to the caller.
		try
		{
			string text = Core.UserDataDir + "trace\\BrariRel.txt";
			StreamWriter streamWriter;
			// Creates the file on the first write and appends to it afterwards.
			if (!File.Exists(text))
			{
				streamWriter = new StreamWriter(text);
			}
			else
			{
				streamWriter = File.AppendText(text);
			}
			// Each line is prefixed with the local time in long-time format, in brackets.
			streamWriter.WriteLine(string.Concat(new string[]
			{
				"[",
				DateTime.Now.ToLongTimeString(),
				"] ",
				message
			}));
			// The writer is flushed and closed after every message, so the file is not held open
			// between calls.
			streamWriter.Flush();
			streamWriter.Close();
			streamWriter.Dispose();
		}
		catch (Exception)
		{
		}
	}
}
