// Stand-in for NinjaTrader 7 (NinjaTrader.Cbi): instruments, folders, alert priorities, log levels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using NinjaTrader.Data;

namespace NinjaTrader.Cbi
{
	public enum Priority { Low, Medium, High }

	public enum LogLevel { Information, Warning, Alert, Error }

	public static class Core
	{
		// The folders NinjaTrader would install to and keep user data in; NT7_INSTALLDIR / NT7_USERDATADIR point them elsewhere.
		public static string InstallDir
		{
			get { return Folder("NT7_INSTALLDIR", AppDomain.CurrentDomain.BaseDirectory); }
		}

		public static string UserDataDir
		{
			get { return Folder("NT7_USERDATADIR", Path.Combine(Path.GetTempPath(), "NinjaTrader 7")); }
		}

		/// <summary>The folder, created if missing, with a separator at its end as NinjaTrader gives it.</summary>
		static string Folder(string variable, string fallback)
		{
			string dir = Environment.GetEnvironmentVariable(variable) ?? fallback;
			Directory.CreateDirectory(dir);
			return dir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dir : dir + Path.DirectorySeparatorChar;
		}
	}

	/// <summary>This machine's NinjaTrader licence: the stand-in host has no licence account.</summary>
	public static class License
	{
		public static string Id
		{
			get { return string.Empty; }
		}

		/// <summary>An identifier of this machine, from its name.</summary>
		public static string MachineId
		{
			get
			{
				using (MD5 md5 = MD5.Create())
					return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "");
			}
		}
	}

	public class MasterInstrument
	{
		public string Name { get; set; }
		public double TickSize { get; set; }
		public Session Session { get; set; }

		public double Round2TickSize(double price)
		{
			return Math.Round(Math.Round(price / TickSize) * TickSize, Decimals);
		}

		/// <summary>-1, 0 or 1; prices closer than half a tick are equal.</summary>
		public int Compare(double price1, double price2)
		{
			double diff = price1 - price2;
			return Math.Abs(diff) < TickSize / 2 ? 0 : (diff < 0 ? -1 : 1);
		}

		public string FormatPrice(double price)
		{
			return Round2TickSize(price).ToString("F" + Decimals);
		}

		internal int Decimals
		{
			get
			{
				int decimals = 0;
				for (double t = TickSize; decimals < 10 && Math.Abs(t - Math.Round(t)) > 1e-9; t *= 10) decimals++;
				return decimals;
			}
		}
	}

	public class Instrument
	{
		static readonly Dictionary<string, Instrument> instruments = new Dictionary<string, Instrument>();

		public Instrument(string fullName, MasterInstrument masterInstrument)
		{
			FullName = fullName;
			MasterInstrument = masterInstrument;
			Ticks = new List<MarketTick>();
			instruments[fullName] = this;
		}

		public string FullName { get; private set; }
		public MasterInstrument MasterInstrument { get; private set; }

		readonly List<Bars> liveBars = new List<Bars>();

		/// <summary>The ticks this instrument has received so far; bars of every period are built from them.</summary>
		public List<MarketTick> Ticks { get; private set; }

		/// <summary>A live tick reaches the instrument: it is kept, and the bars loaded up to the present take it.</summary>
		public void Add(MarketTick tick)
		{
			Ticks.Add(tick);
			foreach (Bars bars in liveBars) bars.Add(tick);
		}

		internal void KeepUpdated(Bars bars)
		{
			liveBars.Add(bars);
		}

		public static Instrument GetInstrument(string fullName)
		{
			Instrument instrument;
			return instruments.TryGetValue(fullName, out instrument) ? instrument : null;
		}

		public override string ToString()
		{
			return FullName;
		}
	}
}

namespace NinjaTrader.Cbi.MarketAnalyzerColumns
{
	// NinjaTrader's market analyzer columns live here; the indicators only name the namespace.
	class MarketAnalyzerColumn { }
}
