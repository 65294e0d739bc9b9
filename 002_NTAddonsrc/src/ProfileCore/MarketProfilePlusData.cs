using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using cWBlEhZ;
using Profiles;
using ProfileBase;
using uzLbxZ;

namespace ProfileCore
{
	/// <summary>
	/// The sessions of Market Profile Plus, built from its TPOs: TPO letters and volume by price, POC, value area and mean
	/// for each EVACalculation, singles, initial balance and opening range, rotation factor and a cumulative session.
	/// Sessions begin with the trading sessions; they are split at the automatic split times or at a TPO by hand, merged
	/// by hand, and the result is kept in a split/merge template (cWBlEhZ.sZBkDZ).
	/// </summary>
	public class MarketProfilePlusData
	{
		private ProfileSettings settings;
		private VPProfileBars bars;

		private List<TPOPoint> tpoList = new List<TPOPoint>();
		private List<TPOProfile> sessionList = new List<TPOProfile>();
		private TPOProfile cumulativeSession;

		// TPO indices where sessions begin: first TPOs of trading sessions, splits, and trading sessions merged away
		private List<int> sessionStarts = new List<int>();
		private List<int> splits = new List<int>();
		private List<int> merges = new List<int>();

		// while historical data comes in, the sessions are worked out once at its end
		private bool historical = true;
		private string templateName;

		/// <param name="settings">The indicator's settings.</param>
		/// <param name="bars">The indicator's bars and unit bars.</param>
		/// <param name="sessions">The indicator's trading sessions; the TPOs bring their own first-of-session mark.</param>
		public MarketProfilePlusData(ProfileSettings settings, VPProfileBars bars, SessionTracker sessions)
		{
			this.settings = settings;
			this.bars = bars;
		}

		public List<TPOProfile> SessionList { get { return sessionList; } }

		/// <summary>
		/// All TPOs in one profile; null while there is no session.
		/// </summary>
		public TPOProfile CumulativeSession { get { return cumulativeSession; } }

		public List<TPOPoint> TPOList { get { return tpoList; } }

		/// <summary>
		/// Adds a TPO, or takes the change of the last one when it is given again.
		/// </summary>
		/// <param name="tpo">The TPO.</param>
		/// <param name="split">A new TPO begins a session of its own (it crossed an automatic split time).</param>
		public void AddTPO(TPOPoint tpo, bool split)
		{
			if (tpo == null)
				return;

			if (tpoList.Count == 0 || tpoList[tpoList.Count - 1] != tpo)
			{
				tpoList.Add(tpo);
				int index = tpoList.Count - 1;

				if (tpo.IsFirstOfSession)
					sessionStarts.Add(index);
				else if (split)
					splits.Add(index);

				if (sessionList.Count == 0 || IsSessionStart(index))
				{
					TPOProfile profile = new TPOProfile();
					profile.FirstIndex = index;
					sessionList.Add(profile);
				}
				sessionList[sessionList.Count - 1].LastIndex = index;
			}

			if (!historical)
			{
				// the last session and the one it may have closed
				for (int i = Math.Max(0, sessionList.Count - 2); i < sessionList.Count; i++)
					Calculate(sessionList[i]);
				CalculateCumulative();
			}
		}

		/// <summary>
		/// The historical data is in: works out all sessions.
		/// </summary>
		public void FinishHistoricalData()
		{
			historical = false;
			CalculateAll();
		}

		public void ClearData()
		{
			tpoList.Clear();
			sessionList.Clear();
			cumulativeSession = null;
			sessionStarts.Clear();
			splits.Clear();
			merges.Clear();
			historical = true;
		}

		/// <summary>
		/// Splits the sessions at the TPOs that begin after one of the times of the day.
		/// </summary>
		public void AutoSplitSessions(List<TimeSpan> times)
		{
			if (times == null || times.Count == 0)
				return;

			for (int i = 1; i < tpoList.Count; i++)
			{
				if (tpoList[i].IsFirstOfSession)
					continue;

				DateTime localTime = tpoList[i].Time.ToLocalTime();
				foreach (TimeSpan time in times)
				{
					DateTime splitTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, time.Hours, time.Minutes, time.Seconds).ToUniversalTime();
					if (tpoList[i - 1].Time <= splitTime && tpoList[i].Time > splitTime)
					{
						SplitSessionAtTPO(GetSessionIndex(i), i, true);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Splits a session so that a new one begins at the TPO.
		/// </summary>
		/// <param name="sessionIndex">The session.</param>
		/// <param name="tpoIndex">A TPO of the session after its first one.</param>
		/// <param name="automatic">An automatic split, worked out again from the split times: the template is not saved.</param>
		public void SplitSessionAtTPO(int sessionIndex, int tpoIndex, bool automatic)
		{
			if (sessionIndex < 0 || sessionIndex >= sessionList.Count)
				return;

			TPOProfile profile = sessionList[sessionIndex];
			if (tpoIndex <= profile.FirstIndex || tpoIndex > profile.LastIndex)
				return;

			merges.Remove(tpoIndex);
			if (!sessionStarts.Contains(tpoIndex) && !splits.Contains(tpoIndex))
				splits.Add(tpoIndex);

			Rebuild();
			if (!automatic)
				SaveTemplate();
		}

		/// <summary>
		/// Joins the session to the one before it.
		/// </summary>
		public void MergeSessionLeft(int sessionIndex)
		{
			if (sessionIndex <= 0 || sessionIndex >= sessionList.Count)
				return;

			Merge(sessionList[sessionIndex].FirstIndex);
		}

		/// <summary>
		/// Joins the session after it to the session.
		/// </summary>
		public void MergeSessionRight(int sessionIndex)
		{
			if (sessionIndex < 0 || sessionIndex >= sessionList.Count - 1)
				return;

			Merge(sessionList[sessionIndex + 1].FirstIndex);
		}

		/// <summary>
		/// Back to the trading sessions.
		/// </summary>
		public void RemoveSplittingAndMerging()
		{
			splits.Clear();
			merges.Clear();
			Rebuild();
			SaveTemplate();
		}

		/// <summary>
		/// Takes the sessions of the split/merge template (the settings' template name, else the given one) where the
		/// template covers the TPOs; later splits and merges are saved in it.
		/// </summary>
		public void LoadTemplate(string name)
		{
			templateName = string.IsNullOrEmpty(settings.SessionSplitMergeTemplate) ? name : settings.SessionSplitMergeTemplate;

			sZBkDZ template = null;
			try
			{
				string path = GetTemplatePath();
				if (!File.Exists(path))
					return;

				using (StreamReader reader = new StreamReader(path))
				{
					template = (sZBkDZ)new XmlSerializer(typeof(sZBkDZ)).Deserialize(reader);
				}
			}
			catch (Exception)
			{
				return;
			}

			template.SortAndMerge();
			for (int i = 1; i < tpoList.Count; i++)
			{
				DateTime start = tpoList[i].time;
				CustomSessionSplit split = template.Find(item => item.Begin <= start && start < item.End);
				if (split == null)
					continue;

				if (split.Begin == start)
				{
					merges.Remove(i);
					if (!sessionStarts.Contains(i) && !splits.Contains(i))
						splits.Add(i);
				}
				else
				{
					splits.Remove(i);
					if (sessionStarts.Contains(i) && !merges.Contains(i))
						merges.Add(i);
				}
			}

			Rebuild();
		}

		/// <summary>
		/// The most TPOs at a price; with split letters (when asked for) the number of TPO periods of the session.
		/// </summary>
		public long GetMaxTPOCount(TPOProfile profile, bool bySplitLetters)
		{
			if (profile == null || profile.FirstIndex < 0)
				return 0L;

			if (bySplitLetters && profile.SplitLetters)
				return profile.LastIndex - profile.FirstIndex + 1;

			long count = 0L;
			foreach (List<int> tpoIds in profile.TPOsByPrice.Values)
				count = Math.Max(count, tpoIds.Count);
			return count;
		}

		/// <summary>
		/// The largest volume at a price in all sessions.
		/// </summary>
		public long GetMaxVolumeAtPrice()
		{
			long volume = 0L;
			foreach (TPOProfile profile in sessionList)
				volume = Math.Max(volume, profile.MaxVolumeAtPrice);
			return volume;
		}

		/// <summary>
		/// Low and high of the initial balance: the session's first TPOs (LengthIB of them).
		/// </summary>
		public double[] GetIBRange(TPOProfile profile)
		{
			if (profile == null || profile.FirstIndex < 0 || profile.LastIndex < profile.FirstIndex)
				return null;

			double[] range = new double[] { double.MaxValue, double.MinValue };
			for (int i = profile.FirstIndex; i <= profile.LastIndex && i - profile.FirstIndex < Math.Max(1, settings.LengthIB); i++)
			{
				range[0] = Math.Min(range[0], tpoList[i].low);
				range[1] = Math.Max(range[1], tpoList[i].high);
			}
			return range;
		}

		/// <summary>
		/// Low and high of the opening range: the unit bars of the session's first minutes (LengthOR of them).
		/// </summary>
		public double[] GetOpenRange(TPOProfile profile)
		{
			if (profile == null || profile.FirstIndex < 0 || bars == null || bars.UnitBars == null || settings.DataType == EDataType.EndOfDay)
				return null;

			TPOPoint first = tpoList[profile.FirstIndex];
			if (first.startBar < 0 || first.startBar >= bars.UnitBars.Count)
				return null;

			DateTime end = first.time.ToLocalTime().AddMinutes(settings.LengthOR);
			double[] range = new double[] { double.MaxValue, double.MinValue };
			for (int i = first.startBar; i <= first.endBar && i < bars.UnitBars.Count && (i == first.startBar || bars.UnitBars.GetTime(i) <= end); i++)
			{
				range[0] = Math.Min(range[0], bars.UnitBars.GetLow(i));
				range[1] = Math.Max(range[1], bars.UnitBars.GetHigh(i));
			}
			return range;
		}

		/// <summary>
		/// Label of the session on the time axis: its date, and the time when it does not begin with a trading session.
		/// </summary>
		public string GetSessionLabel(int sessionIndex)
		{
			if (sessionIndex < 0 || sessionIndex >= sessionList.Count)
				return string.Empty;

			return GetSessionLabel(sessionList[sessionIndex]);
		}

		public string GetSessionLabel(TPOProfile profile)
		{
			if (profile == null || profile.FirstIndex < 0 || profile.FirstIndex >= tpoList.Count)
				return string.Empty;

			DateTime start = profile.StartTime.ToLocalTime().AddHours(settings.DisplayTimeOffset);
			if (settings.SessionType == ESessionType.Minute || !tpoList[profile.FirstIndex].IsFirstOfSession)
				return start.ToShortDateString() + " " + start.ToShortTimeString();

			return start.ToShortDateString();
		}

		#region Sessions

		private bool IsSessionStart(int tpoIndex)
		{
			return tpoIndex == 0 || (sessionStarts.Contains(tpoIndex) || splits.Contains(tpoIndex)) && !merges.Contains(tpoIndex);
		}

		private int GetSessionIndex(int tpoIndex)
		{
			return sessionList.FindIndex(profile => profile.FirstIndex <= tpoIndex && tpoIndex <= profile.LastIndex);
		}

		private void Merge(int tpoIndex)
		{
			splits.Remove(tpoIndex);
			if (sessionStarts.Contains(tpoIndex) && !merges.Contains(tpoIndex))
				merges.Add(tpoIndex);

			Rebuild();
			SaveTemplate();
		}

		// the sessions again from their first TPOs; a session keeps its split letters
		private void Rebuild()
		{
			List<TPOProfile> previous = new List<TPOProfile>(sessionList);
			sessionList.Clear();

			for (int i = 0; i < tpoList.Count; i++)
			{
				if (sessionList.Count == 0 || IsSessionStart(i))
				{
					TPOProfile profile = new TPOProfile();
					profile.FirstIndex = i;
					profile.SplitLetters = previous.Exists(item => item.FirstIndex == i && item.SplitLetters);
					sessionList.Add(profile);
				}
				sessionList[sessionList.Count - 1].LastIndex = i;
			}

			if (!historical)
				CalculateAll();
		}

		private void CalculateAll()
		{
			foreach (TPOProfile profile in sessionList)
				Calculate(profile);
			CalculateCumulative();
		}

		private void CalculateCumulative()
		{
			if (sessionList.Count == 0)
			{
				cumulativeSession = null;
				return;
			}

			TPOProfile profile = new TPOProfile();
			profile.FirstIndex = 0;
			profile.LastIndex = tpoList.Count - 1;
			profile.SplitLetters = cumulativeSession != null && cumulativeSession.SplitLetters;
			Calculate(profile);
			cumulativeSession = profile;
		}

		// the profile of the session's TPOs
		private void Calculate(TPOProfile profile)
		{
			TPOProfile.TPOMap tpoMap = profile.TPOsByPrice;
			tpoMap.Clear();
			profile.VolumeByPrice.Clear();
			profile.tpos.Clear();
			profile.Low = double.MaxValue;
			profile.High = double.MinValue;
			profile.Volume = 0L;
			profile.RotationFactor = 0;

			for (int i = profile.FirstIndex; i <= profile.LastIndex; i++)
			{
				TPOPoint tpo = tpoList[i];

				// a letter at each price the TPO reached
				for (double price = bars.Round(tpo.low); price <= tpo.high + bars.TickSize * 0.5; price = bars.Round(price + bars.TickSize))
				{
					if (tpoMap[price] == null)
						tpoMap[price] = new List<int>();
					tpoMap[price].Add(i);
				}

				if (tpo.prices != null)
				{
					foreach (KeyValuePair<double, long> level in tpo.prices)
					{
						long volume;
						profile.VolumeByPrice.TryGetValue(level.Key, out volume);
						profile.VolumeByPrice[level.Key] = volume + level.Value;
					}
				}

				// rotation factor: a higher high or low counts 1, a lower one -1
				if (i > profile.FirstIndex)
					profile.RotationFactor += bars.Compare(tpo.high, tpoList[i - 1].high) + bars.Compare(tpo.low, tpoList[i - 1].low);

				profile.Low = Math.Min(profile.Low, tpo.low);
				profile.High = Math.Max(profile.High, tpo.high);
				profile.Volume += tpo.volume;
			}

			profile.OpenPrice = tpoList[profile.FirstIndex].open;
			profile.ClosePrice = tpoList[profile.LastIndex].close;
			profile.StartTime = tpoList[profile.FirstIndex].time;
			profile.EndTime = tpoList[profile.LastIndex].Time;
			profile.IsComplete = profile.LastIndex < tpoList.Count - 1;
			profile.Range = profile.High - profile.Low;
			double[] ibRange = GetIBRange(profile);
			profile.IBRange = ibRange[1] - ibRange[0];

			// a price between the low and the high that no TPO traded has no letters
			for (double price = bars.Round(profile.Low); price <= profile.High + bars.TickSize * 0.5; price = bars.Round(price + bars.TickSize))
			{
				if (tpoMap[price] == null)
					tpoMap[price] = new List<int>();
			}

			foreach (KeyValuePair<double, List<int>> level in tpoMap)
				profile.tpos[level.Key] = level.Value.Count;

			profile.MaxVolumeAtPrice = 0L;
			foreach (long volume in profile.VolumeByPrice.Values)
				profile.MaxVolumeAtPrice = Math.Max(profile.MaxVolumeAtPrice, volume);

			// POC, value area and mean of each calculation: TPO counts are the primary levels, volumes the secondary
			PriceProfile levels = new PriceProfile(profile.Low, profile.High, profile.tpos, profile.VolumeByPrice);
			foreach (EVACalculation calculation in Enum.GetValues(typeof(EVACalculation)))
			{
				int c = (int)calculation;
				double poc = bars.Round(ProfileMath.GetPointOfControl(bars, calculation, levels));
				double[] valueArea = ProfileMath.GetValueAreas(bars, calculation, settings.VASize, settings.VASize, settings.VAAlgorithm, poc, levels);
				profile.POC[c] = poc;
				profile.VALow[c] = valueArea != null ? valueArea[0] : poc;
				profile.VAHigh[c] = valueArea != null ? valueArea[1] : poc;
				profile.Mean[c] = ProfileMath.GetMedianPrice(bars, calculation, levels);

				profile.TPOCount[c] = 0L;
				profile.TPOCountAbove[c] = 0L;
				profile.TPOCountBelow[c] = 0L;
				foreach (KeyValuePair<double, long> level in profile.tpos)
				{
					profile.TPOCount[c] += level.Value;
					int side = bars.Compare(level.Key, poc);
					if (side > 0)
						profile.TPOCountAbove[c] += level.Value;
					else if (side < 0)
						profile.TPOCountBelow[c] += level.Value;
				}
			}

			// singles: runs of prices with one TPO inside the profile (a run at its low or high is a tail)
			profile.Singles.Clear();
			IList<double> prices = tpoMap.Keys;
			int first = -1;
			for (int k = 0; k < prices.Count; k++)
			{
				bool single = tpoMap[prices[k]].Count == 1;
				if (single && first < 0)
					first = k;
				if (!single && first >= 0)
				{
					if (first > 0)
						profile.Singles.Add(new double[] { prices[first], prices[k - 1] });
					first = -1;
				}
			}
		}

		#endregion

		#region Template

		private string GetTemplatePath()
		{
			return Path.Combine(settings.DirTemplates, templateName + ".xml");
		}

		// the sessions as they are now, kept under the template name
		private void SaveTemplate()
		{
			if (string.IsNullOrEmpty(templateName))
				return;

			sZBkDZ template = new sZBkDZ();
			foreach (TPOProfile profile in sessionList)
				template.Add(new CustomSessionSplit(profile.StartTime, profile.EndTime, GetSessionLabel(profile)));
			template.SortAndMerge();

			try
			{
				Directory.CreateDirectory(settings.DirTemplates);
				using (StreamWriter writer = new StreamWriter(GetTemplatePath()))
				{
					new XmlSerializer(typeof(sZBkDZ)).Serialize(writer, template);
				}
			}
			catch (Exception e)
			{
				// the splits and merges would be lost on reload: the user is told
				throw new IOException("The session splits and merges could not be saved to '" + GetTemplatePath() + "'.", e);
			}
		}

		#endregion
	}
}
