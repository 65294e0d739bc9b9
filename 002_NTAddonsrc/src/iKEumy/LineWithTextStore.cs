namespace iKEumy
{
	using System.Collections.Generic;
	using MarketProfitPack.Events;
	using Utilities;

	/// <summary>
	/// The lines with text of all charts. Each line is kept with the key of the indicator that drew it
	/// (workspace::instrument::indicator::session type::session value::data series) and the handle of its chart window;
	/// its Visibility says which other indicators show it too.
	/// </summary>
	public static class LineWithTextStore
	{
		private class Entry
		{
			public string Key;
			public int Handle;
			public LineWithText Line;
		}

		private static readonly List<Entry> entries = new List<Entry>();

		/// <summary>
		/// Lines were added, changed or removed: each indicator reloads its lines.
		/// </summary>
		public static event NotifyHandler OnChanged;

		/// <summary>
		/// A line was moved or restyled: the charts repaint.
		/// </summary>
		public static event NotifyHandler OnPriceChanged;

		/// <summary>
		/// Moves the lines of a chart window to the window's new handle.
		/// </summary>
		public static void MoveToHandle(int oldHandle, int newHandle)
		{
			foreach (Entry entry in entries)
				if (entry.Handle == oldHandle) entry.Handle = newHandle;
		}

		/// <summary>
		/// Loads the lines an indicator saved in its settings, unless its lines are loaded already.
		/// </summary>
		public static void Load(string key, int handle, string data)
		{
			if (!string.IsNullOrEmpty(data) && !entries.Exists(e => e.Key == key && e.Handle == handle))
				foreach (LineWithText line in data.FromXml<List<LineWithText>>())
					entries.Add(new Entry { Key = key, Handle = handle, Line = line });
			Changed();
		}

		/// <summary>
		/// The lines the indicator of the key shows in the chart window of the handle.
		/// </summary>
		public static LinkedList<LineWithText> GetLines(int handle, string key)
		{
			LinkedList<LineWithText> result = new LinkedList<LineWithText>();
			foreach (Entry entry in entries)
				if (IsVisible(entry, handle, key)) result.AddLast(entry.Line);
			return result;
		}

		private static bool IsVisible(Entry entry, int handle, string key)
		{
			string[] owner = entry.Key.Split(new[] { "::" }, System.StringSplitOptions.None);
			string[] viewer = key.Split(new[] { "::" }, System.StringSplitOptions.None);
			switch (entry.Line.Visibility)
			{
				case ELineWithTextVisibility.OnlyThisIndicator: return entry.Key == key && entry.Handle == handle;
				case ELineWithTextVisibility.AllWithThisSettings: return entry.Key == key;
				case ELineWithTextVisibility.AllOfThisType: return owner.Length > 2 && viewer.Length > 2 && owner[2] == viewer[2];
				case ELineWithTextVisibility.AllWithThisInstrument: return owner.Length > 1 && viewer.Length > 1 && owner[1] == viewer[1];
				default: return true;
			}
		}

		/// <summary>
		/// The lines as saved in the indicator's settings.
		/// </summary>
		public static string Serialize(LinkedList<LineWithText> lines)
		{
			return new List<LineWithText>(lines).ToXml();
		}

		/// <summary>
		/// Adds a line drawn by the indicator of the key in the chart window of the handle.
		/// </summary>
		public static void Add(string key, int handle, LineWithText line)
		{
			entries.Add(new Entry { Key = key, Handle = handle, Line = line });
			Changed();
		}

		/// <summary>
		/// A line was edited: the indicator that edited it now owns it.
		/// </summary>
		public static void Update(string key, int handle, LineWithText line)
		{
			Entry entry = entries.Find(e => e.Line == line);
			if (entry == null)
			{
				Add(key, handle, line);
				return;
			}
			entry.Key = key;
			entry.Handle = handle;
			Changed();
		}

		public static void Remove(LineWithText line)
		{
			entries.RemoveAll(e => e.Line == line);
			Changed();
		}

		/// <summary>
		/// A line was moved: the charts repaint.
		/// </summary>
		public static void NotifyPriceChanged()
		{
			if (OnPriceChanged != null) OnPriceChanged();
		}

		private static void Changed()
		{
			if (OnChanged != null) OnChanged();
		}
	}
}
