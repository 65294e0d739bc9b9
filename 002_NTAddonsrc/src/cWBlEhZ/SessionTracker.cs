/*
 * Splits bar times into sessions of minutes, days, weeks, months or years and caches each session
 * it finds as a UTC start/end pair in SessionTimes. Lookups are lazy. A time at or before
 * lastSessionEnd is answered only from the cache, and a later time builds a new span from the
 * bars' session template or from the configured start and end times. That span is then resized by
 * SessionType and SessionValue and appended only when addSession is true. The Get methods may
 * append and the Peek methods never do. Anchor dates come from the first bar and are set by
 * SetBars, which must run before any lookup can succeed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NinjaTrader.Data;
using uzLbxZ;

namespace cWBlEhZ
{
  public class SessionTracker
  {
    public SessionTracker(ProfileSettings settings) : this(settings, null)
    {
    }

    /// <summary>
    /// Bars may be null. Until SetBars is called with real bars, every lookup returns -1, false or
    /// DateTime.MinValue.
    /// </summary>
    public SessionTracker(ProfileSettings settings, Bars bars)
    {
      this.settings = settings;
      SetBars(bars);
    }

    /// <summary>
    /// Reset must come first because InitializeStartDates recomputes the anchors only while
    /// firstBarTime is DateTime.MinValue.
    /// </summary>
    public void SetBars(Bars bars)
    {
      this.bars = bars;
      Reset();
      InitializeStartDates();
    }

    /// <summary>
    /// Builds the day, week, month and year anchors from the first bar's local calendar date and
    /// then shifts them all to UTC. The shift comes last so that month and year starts fall on the
    /// 1st of the local month and 1 January.
    /// </summary>
    private void InitializeStartDates()
    {
      if (bars != null && firstBarTime == DateTime.MinValue)
      {
        firstBarTime = ProfileMath.GetFirstBarStartTime(bars);
        firstDate = firstBarTime.Date;
        firstWeekStart = WeekStartsWithData ? firstDate : ProfileMath.GetWeekStart(firstDate);
        firstMonthStart = new DateTime(firstDate.Year, firstDate.Month, 1);
        firstYearStart = new DateTime(firstDate.Year, 1, 1);
        firstBarTime = firstBarTime.ToUniversalTime();
        firstDate = firstDate.ToUniversalTime();
        firstWeekStart = firstWeekStart.ToUniversalTime();
        firstMonthStart = firstMonthStart.ToUniversalTime();
        firstYearStart = firstYearStart.ToUniversalTime();
      }
    }

    /// <summary>
    /// Clears the cache and unsets firstBarTime so the next SetBars recomputes the anchors.
    /// isNewSession and the other anchors keep their values.
    /// </summary>
    public void Reset()
    {
      SessionTimes.Clear();
      firstBarTime = DateTime.MinValue;
      lastSessionEnd = DateTime.MinValue;
    }

    /// <summary>
    /// Checks only the cached sessions and never computes a new one. Times before the first bar or
    /// after lastSessionEnd return false at once.
    /// </summary>
    public bool IsInKnownSession(DateTime time)
    {
      DateTime dateTime = time.ToUniversalTime();
      if (settings == null || bars == null || SessionTimes == null || SessionTimes.Count == 0 || dateTime < firstBarTime || dateTime > lastSessionEnd)
      {
        return false;
      }
      int i = 0;
      while (i < SessionTimes.Count)
      {
        // Session edges depend on bars.Period.Id. When it is 0 the span is [start, end); otherwise
        // it is (start, end]. For example, with a 09:30–16:00 session, a 16:00 time matches only
        // when Id is not 0.
        if ((bars.Period.Id != 0 && dateTime > SessionTimes[i][0] && dateTime <= SessionTimes[i][1]) || (bars.Period.Id == 0 && dateTime >= SessionTimes[i][0] && dateTime < SessionTimes[i][1]))
        {
          return true;
        }
        i++;
      }
      return false;
    }

    /// <summary>
    /// The Get and Peek pairs differ only in addSession. For a time past lastSessionEnd, both
    /// return the computed session edge even when nothing is appended. For a time before the first
    /// bar, or in a gap between cached sessions, both return DateTime.MinValue.
    /// </summary>
    public DateTime GetSessionStart(DateTime time)
    {
      DateTime result;
      DateTime sessionEnd;
      FindSession(time.ToUniversalTime(), out result, out sessionEnd, true);
      return result;
    }

    public DateTime PeekSessionStart(DateTime time)
    {
      DateTime result;
      DateTime sessionEnd;
      FindSession(time.ToUniversalTime(), out result, out sessionEnd, false);
      return result;
    }

    public DateTime GetSessionEnd(DateTime time)
    {
      DateTime sessionStart;
      DateTime result;
      FindSession(time.ToUniversalTime(), out sessionStart, out result, true);
      return result;
    }

    public DateTime PeekSessionEnd(DateTime time)
    {
      DateTime sessionStart;
      DateTime result;
      FindSession(time.ToUniversalTime(), out sessionStart, out result, false);
      return result;
    }

    /// <summary>
    /// Returns true only when FindSession yields an index. With addSession false and a time past
    /// the cache, the out values still hold the computed session but the result is false.
    /// </summary>
    public bool GetSession(DateTime time, out DateTime sessionStart, out DateTime sessionEnd, bool addSession)
    {
      DateTime dateTime = time.ToUniversalTime();
      sessionStart = DateTime.MinValue;
      sessionEnd = DateTime.MinValue;
      return FindSession(dateTime, out sessionStart, out sessionEnd, addSession) >= 0;
    }

    /// <summary>
    /// Never appends. Unlike the Period.Id rule, both ends count here. A time in a cache gap gets
    /// DateTime.MinValue for both outs and so returns false.
    /// </summary>
    public bool IsInSession(DateTime time)
    {
      DateTime dateTime = time.ToUniversalTime();
      DateTime sessionStart;
      DateTime sessionEnd;
      FindSession(dateTime, out sessionStart, out sessionEnd, false);
      return sessionStart <= dateTime && dateTime <= sessionEnd;
    }

    /// <summary>
    /// Returns the index into SessionTimes of the session holding time, or -1. Every call clears
    /// isNewSession, and only an append sets it again.
    /// </summary>
    private int FindSession(DateTime time, out DateTime sessionStart, out DateTime sessionEnd, bool addSession)
    {
      sessionStart = DateTime.MinValue;
      sessionEnd = DateTime.MinValue;
      isNewSession = false;
      int result;
      if (settings != null && bars != null)
      {
        // Custom start and end times apply only when UseSessionTimes is set and the data is not
        // end-of-day.
        bool flag = settings.UseSessionTimes && settings.DataType != EDataType.EndOfDay;
        // Holds the value that becomes lastSessionEnd. The week, month and year branches set it to
        // the midnight period end; the other branches leave it unset so it falls back to
        // sessionEnd.
        DateTime dateTime = DateTime.MinValue;
        DateTime utcTime = time.ToUniversalTime();
        DateTime localTime = utcTime.ToLocalTime();
        if (utcTime < firstBarTime)
        {
          result = -1;
        }
        else
        {
          // Times up to lastSessionEnd never create sessions. A time in a gap between cached
          // sessions returns -1.
          if (utcTime <= lastSessionEnd)
          {
            int i = 0;
            while (i < SessionTimes.Count)
            {
              if ((bars.Period.Id != 0 && utcTime > SessionTimes[i][0] && utcTime <= SessionTimes[i][1]) || (bars.Period.Id == 0 && utcTime >= SessionTimes[i][0] && utcTime < SessionTimes[i][1]))
              {
                sessionStart = SessionTimes[i][0];
                sessionEnd = SessionTimes[i][1];
                return i;
              }
              i++;
            }
            return -1;
          }
          if (!flag)
          {
            bars.Session.GetNextBeginEnd(localTime, out sessionStart, out sessionEnd);
          }
          else
          {
            sessionStart = new DateTime(localTime.Year, localTime.Month, localTime.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
            sessionEnd = new DateTime(localTime.Year, localTime.Month, localTime.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
            // An end at or before the start marks an overnight session. For example, with start
            // 18:00 and end 17:00, a 20:00 time moves the end to 17:00 the next day. Equal start
            // and end give a 24-hour span.
            if (settings.SessionEndTime <= settings.SessionStartTime)
            {
              if (localTime.TimeOfDay <= settings.SessionEndTime)
              {
                sessionStart = sessionStart.AddDays(-1.0);  // after midnight: the session began the day before
              }
              else
              {
                sessionEnd = sessionEnd.AddDays(1.0);
              }
            }
          }
          // Converted to UTC because the cache, firstBarTime and utcTime are all UTC.
          sessionStart = sessionStart.ToUniversalTime();
          sessionEnd = sessionEnd.ToUniversalTime();
          // Cuts the session into SessionValue-minute blocks and clips the last block at the
          // session end. For 09:30–16:00 with 60 minutes, 11:15 gives 10:30–11:30 and 15:45 gives
          // 15:30–16:00. SessionValue must be above zero, or the start never advances.
          if (settings.SessionType == ESessionType.Minute)
          {
            if (sessionStart < utcTime && utcTime <= sessionEnd)
            {
              while (sessionStart.AddMinutes(settings.SessionValue) < time)
              {
                sessionStart = sessionStart.AddMinutes(settings.SessionValue);
              }
              sessionEnd = ((sessionStart.AddMinutes(settings.SessionValue) < sessionEnd) ? sessionStart.AddMinutes(settings.SessionValue) : sessionEnd);
            }
          }
          else if (settings.SessionType == ESessionType.Day)
          {
            if (settings.SessionValue > 1)
            {
              // Groups days into fixed SessionValue-day blocks counted from firstDate. With 3 days
              // and a session two days after firstDate, num is 2, so the start moves back 2 days
              // and the end moves 0 days.
              TimeSpan timeSpan = sessionStart - firstDate;
              int num = 0;
              if (timeSpan.TotalMilliseconds < 0.0)
              {
                num = ((timeSpan.TotalDays - timeSpan.Days > 0.0 && flag) ? (timeSpan.Days - 1) : timeSpan.Days);
              }
              else
              {
                num = timeSpan.Days;
              }
              num %= settings.SessionValue;
              sessionStart = sessionStart.AddDays(-num);
              sessionEnd = sessionEnd.AddDays(settings.SessionValue - num - 1);
            }
          }
          else if (settings.SessionType == ESessionType.Week)
          {
            // Steps from the week anchor in whole periods until the next step would pass the local
            // time. With SessionValue 2 and a time 17 days after the anchor, the period runs from
            // day 14 to day 28.
            int periodDays = 7 * settings.SessionValue;
            DateTime weekStart = firstWeekStart.ToLocalTime();
            while (weekStart.AddDays(periodDays) <= localTime)
            {
              weekStart = weekStart.AddDays(periodDays);
            }
            DateTime weekSessionStart = new DateTime(weekStart.Year, weekStart.Month, weekStart.Day, 0, 0, 0);
            DateTime weekSessionEnd = weekSessionStart.AddDays(periodDays);
            // With custom times, the start time goes on the period's first day and the end time on
            // the day the period ends. dateTime keeps the midnight boundary.
            if (flag)
            {
              dateTime = weekSessionEnd;
              weekSessionStart = new DateTime(weekSessionStart.Year, weekSessionStart.Month, weekSessionStart.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
              weekSessionEnd = new DateTime(weekSessionEnd.Year, weekSessionEnd.Month, weekSessionEnd.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
            }
            else
            {
              dateTime = weekSessionEnd;
            }
            sessionStart = weekSessionStart.ToUniversalTime();
            sessionEnd = weekSessionEnd.ToUniversalTime();
          }
          else if (settings.SessionType == ESessionType.Month)
          {
            // Same stepping as the week case, counted in months from the first of the first bar's
            // month.
            DateTime monthStart = firstMonthStart.ToLocalTime();
            while (monthStart.AddMonths(settings.SessionValue) <= localTime)
            {
              monthStart = monthStart.AddMonths(settings.SessionValue);
            }
            DateTime monthSessionStart = new DateTime(monthStart.Year, monthStart.Month, monthStart.Day, 0, 0, 0);
            DateTime monthSessionEnd = monthSessionStart.AddMonths(settings.SessionValue);
            if (flag)
            {
              dateTime = monthSessionEnd;
              monthSessionStart = new DateTime(monthSessionStart.Year, monthSessionStart.Month, monthSessionStart.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
              monthSessionEnd = new DateTime(monthSessionEnd.Year, monthSessionEnd.Month, monthSessionEnd.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
            }
            else
            {
              dateTime = monthSessionEnd;
            }
            sessionStart = monthSessionStart.ToUniversalTime();
            sessionEnd = monthSessionEnd.ToUniversalTime();
          }
          else if (settings.SessionType == ESessionType.Year)
          {
            // Same stepping again, counted in years from 1 January of the first bar's year.
            DateTime yearStart = firstYearStart.ToLocalTime();
            while (yearStart.AddYears(settings.SessionValue) <= localTime)
            {
              yearStart = yearStart.AddYears(settings.SessionValue);
            }
            DateTime yearSessionStart = new DateTime(yearStart.Year, 1, 1, 0, 0, 0);
            DateTime yearSessionEnd = yearSessionStart.AddYears(settings.SessionValue);
            if (flag)
            {
              dateTime = yearSessionEnd;
              yearSessionStart = new DateTime(yearSessionStart.Year, yearSessionStart.Month, yearSessionStart.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
              yearSessionEnd = new DateTime(yearSessionEnd.Year, yearSessionEnd.Month, yearSessionEnd.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
            }
            else
            {
              dateTime = yearSessionEnd;
            }
            sessionStart = yearSessionStart.ToUniversalTime();
            sessionEnd = yearSessionEnd.ToUniversalTime();
          }
          // A span ending at or before the cached end is rejected, so the cache only grows forward
          // in time.
          if (sessionEnd <= lastSessionEnd)
          {
            result = -1;
          }
          else if (utcTime <= sessionStart || utcTime > sessionEnd)
          {
            result = -1;
          }
          else
          {
            if (!addSession)
            {
              result = -1;
            }
            else
            {
              // Minute, day and template sessions record their own end as the cache boundary.
              if (dateTime == DateTime.MinValue)
              {
                dateTime = sessionEnd;
              }
              SessionTimes.Add(new DateTime[]
              {
                sessionStart,
                sessionEnd
              });
              // For week, month and year periods with custom times, this is the midnight period
              // end. Times between the session end time and that midnight then fall in a cache gap
              // and never open a session.
              lastSessionEnd = dateTime.ToUniversalTime();
              isNewSession = true;
              if ((bars.Period.Id != 0 && utcTime > sessionStart && utcTime <= sessionEnd) || (bars.Period.Id == 0 && utcTime >= sessionStart && utcTime < sessionEnd))
              {
                result = SessionTimes.Count - 1;
              }
              else
              {
                result = -1;
              }
            }
          }
        }
      }
      else
      {
        result = -1;
      }
      return result;
    }

    /// <summary>
    /// When true, week periods count from the first bar's date instead of ProfileMath.GetWeekStart
    /// of it.
    /// </summary>
    public bool WeekStartsWithData
    {
      get
      {
        return weekStartsWithData;
      }
      set
      {
        if (value != weekStartsWithData)
        {
          weekStartsWithData = value;
          SetBars(bars);  // the sessions cut from the old week start go too
        }
      }
    }

    /// <summary>
    /// True only if the latest FindSession call appended a session. IsInKnownSession does not touch
    /// it.
    /// </summary>
    public bool IsNewSession
    {
      get
      {
        return isNewSession;
      }
    }

    /// <summary>
    /// Returns the live list, so changes made by callers affect later lookups. Entries are UTC
    /// [start, end] pairs in the order they were found.
    /// </summary>
    public List<DateTime[]> SessionTimes
    {
      get
      {
        return sessionTimes;
      }
    }

    private ProfileSettings settings;

    private Bars bars;

    /// <summary>
    /// Upper bound of cached coverage. Later times trigger computing a new session.
    /// </summary>
    private DateTime lastSessionEnd = DateTime.MinValue;

    /// <summary>
    /// UTC. DateTime.MinValue means the anchors are not set, and times before this value never
    /// match a session.
    /// </summary>
    private DateTime firstBarTime;

    private DateTime firstDate;

    private DateTime firstWeekStart;

    private DateTime firstMonthStart;

    private DateTime firstYearStart;

    private DaylightTime daylightChanges = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Now.Year);

    private List<DateTime[]> sessionTimes = new List<DateTime[]>();

    private bool weekStartsWithData;

    private bool isNewSession;
  }
}
