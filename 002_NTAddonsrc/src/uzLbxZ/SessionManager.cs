/*
 * Decides which trading session a timestamp belongs to and records each session as it is found, as
 * UTC begin/end pairs. FindSession does the work. Times up to the last recorded end are looked up
 * in the list. Later times get a new session built either from the bars' own session template or
 * from the fixed times in ProfileSettings, then widened to the configured minute, day, week, month
 * or year length. A new session is appended only when its end lies past lastSessionEnd. Changing
 * the bars or WeekStartsWithData clears the list and re-anchors the first day, week, month and
 * year on the first bar.
 */
namespace uzLbxZ
{
	public class SessionManager
	{
		public bool WeekStartsWithData
		{
			get { return weekStartsWithData;			}
			set
			{
				if(value != weekStartsWithData)
				{
					weekStartsWithData = value;

					SetBars(bars);	// the sessions cut from the old week start go too
				}
			}
		}

		public bool IsNewSession
		{
			get { return isNewSession;			}
		}

		public System.Collections.Generic.List<System.DateTime[]> SessionTimes
		{
			get { return sessionTimes;			}
		}

		public SessionManager(ProfileSettings settings): this(settings, null)
		{
		}

		public SessionManager(ProfileSettings settings, NinjaTrader.Data.Bars bars)
		{
			this.settings = settings;

			// SetBars runs Reset, so a new manager starts with an empty session list.
			SetBars(bars);
		}

		public void SetBars(NinjaTrader.Data.Bars bars)
		{
			this.bars = bars;

			Reset();
			
			InitializeStartDates();
		}

		private void InitializeStartDates()
		{
			// Anchors are set only once after each reset, and with no bars they stay at MinValue.
			// Week, month and year starts are derived from the first bar's local date and then
			// converted to UTC, so a first bar in mid-month gives the first of that month at local
			// midnight.
			if(bars != null && firstBarTime == System.DateTime.MinValue)
			{
				firstBarTime = ProfileMath.GetFirstBarStartTime(bars);
				firstDay = firstBarTime.Date;
				// With WeekStartsWithData set, the week anchor is the first bar's own day rather
				// than the start of its calendar week.
				firstWeek = WeekStartsWithData ? firstDay : ProfileMath.GetWeekStart(firstDay);
				firstMonth = new System.DateTime(firstDay.Year, firstDay.Month, 1);
				firstYear = new System.DateTime(firstDay.Year, 1, 1);

				firstBarTime = firstBarTime.ToUniversalTime();
				firstDay = firstDay.ToUniversalTime();
				firstWeek = firstWeek.ToUniversalTime();
				firstMonth = firstMonth.ToUniversalTime();
				firstYear = firstYear.ToUniversalTime();
			}
		}

		public void Reset()
		{
			SessionTimes.Clear();

			firstBarTime = System.DateTime.MinValue;
			firstDay = System.DateTime.MinValue;
			firstWeek = System.DateTime.MinValue;
			firstMonth = System.DateTime.MinValue;
			firstYear = System.DateTime.MinValue;

			lastSessionEnd = System.DateTime.MinValue;	
		}

		/// <summary>
		/// Consults only the sessions already recorded, so a time before the first bar or after
		/// lastSessionEnd returns false. Non-tick bars treat a session as (begin, end], while tick
		/// bars treat it as [begin, end).
		/// </summary>
		public bool IsInSession(System.DateTime dateTime)
		{
			System.DateTime	time = dateTime.ToUniversalTime();
			
			if(settings != null && bars != null && SessionTimes != null && SessionTimes.Count > 0 && time >= firstBarTime && time <= lastSessionEnd)
			{
				for(int i=0;i<SessionTimes.Count;i++)
				{
					if((bars.Period.Id != NinjaTrader.Data.PeriodType.Tick && time > SessionTimes[i][0] && time <= SessionTimes[i][1]) || (bars.Period.Id == NinjaTrader.Data.PeriodType.Tick && time >= SessionTimes[i][0] && time < SessionTimes[i][1]))
						return true;
				}

				return false;
			}

			return false;
		}

		public System.DateTime GetSessionBegin(System.DateTime dateTime, bool addSession)
		{
			System.DateTime begin=System.DateTime.MinValue, end;

			FindSession(dateTime.ToUniversalTime(), out begin, out end, addSession);

			return begin;
		}

		public System.DateTime GetSessionEnd(System.DateTime dateTime, bool addSession)
		{
			System.DateTime begin, end=System.DateTime.MinValue;

			FindSession(dateTime.ToUniversalTime(), out begin, out end, addSession);

			return end;
		}

		/// <summary>
		/// Without addSession, FindSession never records anything, so success means the computed
		/// session contains the time. With addSession, success means the time fell in a recorded
		/// session, whether found or newly added.
		/// </summary>
		public bool GetSessionBeginEnd(System.DateTime dateTime, out System.DateTime begin, out System.DateTime end, bool addSession)
		{
			System.DateTime	time = dateTime.ToUniversalTime();
			begin = System.DateTime.MinValue;
			end = System.DateTime.MinValue;

			int overlapIdx = FindSession(time, out begin, out end, addSession);
			if(!addSession)
				return begin <= time && time <= end;

			return overlapIdx >= 0;
		}

		/// <summary>
		/// Returns the index of the matching SessionTimes entry, or -1. Begin and end can still
		/// hold a computed session when -1 is returned, and GetSessionBegin and GetSessionEnd
		/// depend on that. isNewSession is cleared on every call and set only when a session is
		/// appended.
		/// </summary>
		private int FindSession(System.DateTime dateTime, out System.DateTime begin, out System.DateTime end, bool addSession)
		{
			begin = System.DateTime.MinValue;
			end = System.DateTime.MinValue;

			isNewSession = false;

			if(settings != null && bars != null)
			{
				// Custom session times apply only to intraday data. End-of-day data always uses
				// the bars' session template.
				bool	seshTimes = settings.UseSessionTimes && settings.DataType != EDataType.EndOfDay;
				System.DateTime sessionLimit = System.DateTime.MinValue;
				System.DateTime time = dateTime.ToUniversalTime(),
								local_time = time.ToLocalTime();

				if(time < firstBarTime)
					return -1;

				else if(time <= lastSessionEnd)
				{
					// A linear scan of the recorded sessions, using the same interval rules as
					// IsInSession.
					for(int i=0;i<SessionTimes.Count;i++)
					{
						if(bars.Period.Id == NinjaTrader.Data.PeriodType.Tick)
						{
							if (time >= SessionTimes[i][0] && time < SessionTimes[i][1])
							{
								begin = SessionTimes[i][0];
								end = SessionTimes[i][1];

								return i;
							}
						}
						else if(time > SessionTimes[i][0] && time <= SessionTimes[i][1])
						{
							begin = SessionTimes[i][0];
							end = SessionTimes[i][1];

							return i;			// When a date has been found
						}
					}

					return -1;			// When no dates fit
				}
				else
				{
					if(!seshTimes) bars.Session.GetNextBeginEnd(local_time, out begin, out end);		// DateTime.Kind == DateTimeKind.Local
					else
					{
						begin = new System.DateTime(local_time.Year, local_time.Month, local_time.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
						end = new System.DateTime(local_time.Year, local_time.Month, local_time.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);

						// An end at or before the start means the session crosses midnight, for
						// example 18:00 to 17:00. A time of 02:00 then belongs to the session that
						// began the previous evening, while 20:00 belongs to one that ends the
						// next day.
						if(settings.SessionEndTime <= settings.SessionStartTime)
						{
							if(local_time.TimeOfDay <= settings.SessionEndTime)
								begin = begin.AddDays(-1);	// after midnight: the session began the day before
							else
								end = end.AddDays(1);
						}
					}

					begin = begin.ToUniversalTime();
					end = end.ToUniversalTime();

					// Define TPO Session Dates
					if(settings.SessionType == ESessionType.Minute)
					{
						// Minute sessions cut the day session into slices of SessionValue minutes.
						// For example, with begin 09:30, a value of 30 and time 10:10, begin steps
						// to 10:00 and end becomes 10:30, capped at the day session's end.
						if(begin < time && time <= end)
						{
							while(begin.AddMinutes(settings.SessionValue) < dateTime)
								begin	= begin.AddMinutes(settings.SessionValue);

							end		= begin.AddMinutes(settings.SessionValue) < end ? begin.AddMinutes(settings.SessionValue) : end;
						}
					}
					else if(settings.SessionType == ESessionType.Day)
					{
						if(settings.SessionValue > 1)
						{
							// Day sessions longer than one day are aligned to blocks counted from
							// firstDay. For example, with a value of 3 and begin 7 days after
							// firstDay, 7 % 3 = 1, so begin moves back 1 day and end moves forward
							// 3-1-1 = 1 day.
							System.TimeSpan timeSpan = begin - firstDay;
							int days = 0;

							if(timeSpan.TotalMilliseconds < 0)
								days = timeSpan.TotalDays - timeSpan.Days > 0 && seshTimes ? timeSpan.Days - 1 : timeSpan.Days;
							else
								days = timeSpan.Days;
							days %= settings.SessionValue;

							begin = begin.AddDays(-days);
							end = end.AddDays(settings.SessionValue - days - 1);
						}
					}
					else if(settings.SessionType == ESessionType.Week)
					{
						// Steps from the week anchor in blocks of 7 × SessionValue days until the
						// next block would start after the time. With custom session times, the
						// block runs from the start time on its first day to the end time on the
						// day the next block starts.
						int step = 7 * settings.SessionValue;
						System.DateTime	start = firstWeek.ToLocalTime();
								
						while(start.AddDays(step) <= local_time) start = start.AddDays(step);

						System.DateTime currentDate = new System.DateTime(start.Year, start.Month, start.Day, 0, 0, 0, 0),
										toDate = currentDate.AddDays(step);

						if(seshTimes)
						{
							// sessionLimit keeps the block's midnight boundary, and that boundary,
							// not end, later becomes lastSessionEnd.
							sessionLimit		= toDate;
							currentDate		= new System.DateTime(currentDate.Year, currentDate.Month, currentDate.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
							toDate			= new System.DateTime(toDate.Year, toDate.Month, toDate.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
						}
						else
							sessionLimit		= toDate;

						begin	= currentDate.ToUniversalTime();
						end	= toDate.ToUniversalTime();
					}
					else if(settings.SessionType == ESessionType.Month)
					{
						// Month and year sessions follow the week pattern, stepping by calendar
						// months or years from their own anchors.
						System.DateTime	start = firstMonth.ToLocalTime();

						while(start.AddMonths(settings.SessionValue) <= local_time) start = start.AddMonths(settings.SessionValue);

						System.DateTime currentDate	= new System.DateTime(start.Year, start.Month, start.Day, 0, 0, 0, 0),
										toDate		= currentDate.AddMonths(settings.SessionValue);

						if(seshTimes)
						{
							sessionLimit		= toDate;
							currentDate		= new System.DateTime(currentDate.Year, currentDate.Month, currentDate.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
							toDate			= new System.DateTime(toDate.Year, toDate.Month, toDate.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
						}
						else
							sessionLimit		= toDate;

						begin	= currentDate.ToUniversalTime();
						end	= toDate.ToUniversalTime();
					}
					else if(settings.SessionType == ESessionType.Year)
					{
						System.DateTime	start = firstYear.ToLocalTime();
						
						while(start.AddYears(settings.SessionValue) <= local_time) start = start.AddYears(settings.SessionValue);

						System.DateTime currentDate = new System.DateTime(start.Year, 1, 1, 0, 0, 0, 0),
										toDate		= currentDate.AddYears(settings.SessionValue);

						if(seshTimes)
						{
							sessionLimit		= toDate;
							currentDate		= new System.DateTime(currentDate.Year, currentDate.Month, currentDate.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
							toDate			= new System.DateTime(toDate.Year, toDate.Month, toDate.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
						}
						else
							sessionLimit		= toDate;

						begin	= currentDate.ToUniversalTime();
						end	= toDate.ToUniversalTime();
					}

					// Check TPO Session Dates
					if(end <= lastSessionEnd)
						return -1;	// Session end is passed

					if(time > begin && time <= end)
					{
						if(!addSession)
							return -1;

						// Day and minute sessions set no block limit, so their own end becomes
						// lastSessionEnd.
						if(sessionLimit == System.DateTime.MinValue)
							sessionLimit = end;

						SessionTimes.Add(new System.DateTime[]{begin, end});

						lastSessionEnd = sessionLimit.ToUniversalTime();
						isNewSession = true;

						// The session is recorded even when this check fails. For example, a tick
						// stamped exactly at end is added but reported as -1.
						if((bars.Period.Id != NinjaTrader.Data.PeriodType.Tick && time > begin && time <= end) || (bars.Period.Id == NinjaTrader.Data.PeriodType.Tick && time >= begin && time < end))
							return SessionTimes.Count - 1;
						return -1;
					}

					return -1;	// Session times don't fit
				}
			}

			return -1;
		}

		/// <summary>
		/// The upper edge of the recorded sessions in UTC. Times after it take the compute branch
		/// of FindSession, and Reset returns it to MinValue.
		/// </summary>
		private System.DateTime								lastSessionEnd = System.DateTime.MinValue;
		private ProfileSettings								settings;
		private NinjaTrader.Data.Bars						bars;
		private System.DateTime								firstBarTime;
		private System.DateTime								firstDay;
		private System.DateTime								firstWeek;
		private System.DateTime								firstMonth;
		private System.DateTime								firstYear;
		/// <summary>
		/// Each entry holds two elements, begin and end in UTC, appended in the order the sessions
		/// are found.
		/// </summary>
		private System.Collections.Generic.List<System.DateTime[]>		sessionTimes = new System.Collections.Generic.List<System.DateTime[]>();
		private bool										weekStartsWithData;
		private bool										isNewSession;
	}
}
