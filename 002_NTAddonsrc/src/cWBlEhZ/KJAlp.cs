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

    public SessionTracker(ProfileSettings settings, Bars bars)
    {
      this.settings = settings;
      SetBars(bars);
    }

    public void SetBars(Bars bars)
    {
      this.bars = bars;
      Reset();
      InitializeStartDates();
    }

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

    public void Reset()
    {
      SessionTimes.Clear();
      firstBarTime = DateTime.MinValue;
      lastSessionEnd = DateTime.MinValue;
    }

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
        if ((bars.Period.Id != 0 && dateTime > SessionTimes[i][0] && dateTime <= SessionTimes[i][1]) || (bars.Period.Id == 0 && dateTime >= SessionTimes[i][0] && dateTime < SessionTimes[i][1]))
        {
          return true;
        }
        i++;
      }
      return false;
    }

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

    public bool GetSession(DateTime time, out DateTime sessionStart, out DateTime sessionEnd, bool addSession)
    {
      DateTime dateTime = time.ToUniversalTime();
      sessionStart = DateTime.MinValue;
      sessionEnd = DateTime.MinValue;
      return FindSession(dateTime, out sessionStart, out sessionEnd, addSession) >= 0;
    }

    public bool IsInSession(DateTime time)
    {
      DateTime dateTime = time.ToUniversalTime();
      DateTime sessionStart;
      DateTime sessionEnd;
      FindSession(dateTime, out sessionStart, out sessionEnd, false);
      return sessionStart <= dateTime && dateTime <= sessionEnd;
    }

    private int FindSession(DateTime time, out DateTime sessionStart, out DateTime sessionEnd, bool addSession)
    {
      sessionStart = DateTime.MinValue;
      sessionEnd = DateTime.MinValue;
      isNewSession = false;
      int result;
      if (settings != null && bars != null)
      {
        bool flag = settings.UseSessionTimes && settings.DataType != EDataType.EndOfDay;
        DateTime dateTime = DateTime.MinValue;
        DateTime dateTime2 = time.ToUniversalTime();
        DateTime dateTime3 = dateTime2.ToLocalTime();
        if (dateTime2 < firstBarTime)
        {
          result = -1;
        }
        else
        {
          if (dateTime2 <= lastSessionEnd)
          {
            int i = 0;
            while (i < SessionTimes.Count)
            {
              if ((bars.Period.Id != 0 && dateTime2 > SessionTimes[i][0] && dateTime2 <= SessionTimes[i][1]) || (bars.Period.Id == 0 && dateTime2 >= SessionTimes[i][0] && dateTime2 < SessionTimes[i][1]))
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
            bars.Session.GetNextBeginEnd(dateTime3, out sessionStart, out sessionEnd);
          }
          else
          {
            sessionStart = new DateTime(dateTime3.Year, dateTime3.Month, dateTime3.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
            sessionEnd = new DateTime(dateTime3.Year, dateTime3.Month, dateTime3.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
            if (settings.SessionEndTime <= settings.SessionStartTime)
            {
              if (dateTime3.TimeOfDay <= settings.SessionEndTime)
              {
                sessionStart = sessionStart.AddDays(-1.0);  // after midnight: the session began the day before
              }
              else
              {
                sessionEnd = sessionEnd.AddDays(1.0);
              }
            }
          }
          sessionStart = sessionStart.ToUniversalTime();
          sessionEnd = sessionEnd.ToUniversalTime();
          if (settings.SessionType == ESessionType.Minute)
          {
            if (sessionStart < dateTime2 && dateTime2 <= sessionEnd)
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
            int num2 = 7 * settings.SessionValue;
            DateTime dateTime4 = firstWeekStart.ToLocalTime();
            while (dateTime4.AddDays(num2) <= dateTime3)
            {
              dateTime4 = dateTime4.AddDays(num2);
            }
            DateTime dateTime5 = new DateTime(dateTime4.Year, dateTime4.Month, dateTime4.Day, 0, 0, 0);
            DateTime dateTime6 = dateTime5.AddDays(num2);
            if (flag)
            {
              dateTime = dateTime6;
              dateTime5 = new DateTime(dateTime5.Year, dateTime5.Month, dateTime5.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
              dateTime6 = new DateTime(dateTime6.Year, dateTime6.Month, dateTime6.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
            }
            else
            {
              dateTime = dateTime6;
            }
            sessionStart = dateTime5.ToUniversalTime();
            sessionEnd = dateTime6.ToUniversalTime();
          }
          else if (settings.SessionType == ESessionType.Month)
          {
            DateTime dateTime8 = firstMonthStart.ToLocalTime();
            while (dateTime8.AddMonths(settings.SessionValue) <= dateTime3)
            {
              dateTime8 = dateTime8.AddMonths(settings.SessionValue);
            }
            DateTime dateTime9 = new DateTime(dateTime8.Year, dateTime8.Month, dateTime8.Day, 0, 0, 0);
            DateTime dateTime10 = dateTime9.AddMonths(settings.SessionValue);
            if (flag)
            {
              dateTime = dateTime10;
              dateTime9 = new DateTime(dateTime9.Year, dateTime9.Month, dateTime9.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
              dateTime10 = new DateTime(dateTime10.Year, dateTime10.Month, dateTime10.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
            }
            else
            {
              dateTime = dateTime10;
            }
            sessionStart = dateTime9.ToUniversalTime();
            sessionEnd = dateTime10.ToUniversalTime();
          }
          else if (settings.SessionType == ESessionType.Year)
          {
            DateTime dateTime12 = firstYearStart.ToLocalTime();
            while (dateTime12.AddYears(settings.SessionValue) <= dateTime3)
            {
              dateTime12 = dateTime12.AddYears(settings.SessionValue);
            }
            DateTime dateTime13 = new DateTime(dateTime12.Year, 1, 1, 0, 0, 0);
            DateTime dateTime14 = dateTime13.AddYears(settings.SessionValue);
            if (flag)
            {
              dateTime = dateTime14;
              dateTime13 = new DateTime(dateTime13.Year, dateTime13.Month, dateTime13.Day, settings.SessionStartTime.Hours, settings.SessionStartTime.Minutes, settings.SessionStartTime.Seconds);
              dateTime14 = new DateTime(dateTime14.Year, dateTime14.Month, dateTime14.Day, settings.SessionEndTime.Hours, settings.SessionEndTime.Minutes, settings.SessionEndTime.Seconds);
            }
            else
            {
              dateTime = dateTime14;
            }
            sessionStart = dateTime13.ToUniversalTime();
            sessionEnd = dateTime14.ToUniversalTime();
          }
          if (sessionEnd <= lastSessionEnd)
          {
            result = -1;
          }
          else if (dateTime2 <= sessionStart || dateTime2 > sessionEnd)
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
              if (dateTime == DateTime.MinValue)
              {
                dateTime = sessionEnd;
              }
              SessionTimes.Add(new DateTime[]
              {
                sessionStart,
                sessionEnd
              });
              lastSessionEnd = dateTime.ToUniversalTime();
              isNewSession = true;
              if ((bars.Period.Id != 0 && dateTime2 > sessionStart && dateTime2 <= sessionEnd) || (bars.Period.Id == 0 && dateTime2 >= sessionStart && dateTime2 < sessionEnd))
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

    public bool IsNewSession
    {
      get
      {
        return isNewSession;
      }
    }

    public List<DateTime[]> SessionTimes
    {
      get
      {
        return sessionTimes;
      }
    }

    private ProfileSettings settings;

    private Bars bars;

    private DateTime lastSessionEnd = DateTime.MinValue;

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
