/*
 * Gives DateTime extension tests for weekends and for a fixed set of holidays. The holiday list is
 * built lazily on first use, for the year of DateTime.Now at that moment, and then kept in a
 * static field for all later calls. Fixed-date holidays that land on a weekend move to the nearest
 * weekday, while the floating ones are found by counting or stepping through weekdays in their
 * month.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Services.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Cache behind Holidays; null until the property is first read.
        /// </summary>
        private static List<DateTime> _Holidays;
        private static List<DateTime> Holidays
        {
            get
            {
                if (_Holidays != null)
                {
                    return _Holidays;
                }
                _Holidays = new List<DateTime>();
                // Every cached date comes from this single year, apart from the prior December 31
                // when January 1 is a Saturday.
                int year = DateTime.Now.Year;
                //New Years Day
                DateTime newYearsDay = AdjustForWeekendHoliday(new DateTime(year, 1, 1).Date);
                _Holidays.Add(newYearsDay);
                //President's Day (3rd Monday in February)
                int presidentsDayOfMonth = Enumerable.Range(1, 28).Where(x => new DateTime(year, 2, x).DayOfWeek == DayOfWeek.Monday).ElementAt(2);
                DateTime presidentsDay = new DateTime(year, 2, presidentsDayOfMonth).Date;
                _Holidays.Add(presidentsDay);
                //Memorial Day (Last Monday of May)
                DateTime memorialDay = new DateTime(year, 5, 31);
                DayOfWeek memorialDayofWeek = memorialDay.DayOfWeek;
                while (memorialDayofWeek != DayOfWeek.Monday)
                {
                    memorialDay = memorialDay.AddDays(-1);
                    memorialDayofWeek = memorialDay.DayOfWeek;
                }
                _Holidays.Add(memorialDay.Date);
                //Independence Day
                DateTime independenceDay = AdjustForWeekendHoliday(new DateTime(year, 7, 4).Date);
                _Holidays.Add(independenceDay);
                //Labor Day (First Monday of September)
                DateTime laborDay = new DateTime(year, 9, 1);
                memorialDayofWeek = laborDay.DayOfWeek;
                while (memorialDayofWeek != DayOfWeek.Monday)
                {
                    laborDay = laborDay.AddDays(1);
                    memorialDayofWeek = laborDay.DayOfWeek;
                }
                _Holidays.Add(laborDay.Date);
                //Thanksgiving (4th Thursday in November)
                int day = Enumerable.Range(1, 30).Where(x => new DateTime(year, 11, x).DayOfWeek == DayOfWeek.Thursday).ElementAt(3);
                DateTime thanksgiving = new DateTime(year, 11, day);
                _Holidays.Add(thanksgiving.Date);
                //Christmas Day
                DateTime christmas = AdjustForWeekendHoliday(new DateTime(year, 12, 25).Date);
                _Holidays.Add(christmas);
                return _Holidays;
            }
        }

        /// <summary>
        /// True when dt's date, with its time dropped, equals any cached holiday.
        /// </summary>
        public static Boolean IsTodayHoliday(this DateTime dt)
        {
            return Holidays.Contains(dt.Date);
        }

        /// <summary>
        /// Checks only the day of week; the holiday list is not consulted.
        /// </summary>
        public static Boolean IsTodayWeekday(this DateTime dt)
        {
            return dt.DayOfWeek != DayOfWeek.Saturday && dt.DayOfWeek != DayOfWeek.Sunday;
        }

        /// <summary>
        /// Moves a Saturday date to the Friday before and a Sunday date to the Monday after; e.g. a
        /// Saturday January 1 becomes Friday December 31 of the prior year.
        /// </summary>
        private static DateTime AdjustForWeekendHoliday(DateTime holiday)
        {
            if (holiday.DayOfWeek == DayOfWeek.Saturday)
            {
                return holiday.AddDays(-1); //push back one day to friday
            }
            else
                if (holiday.DayOfWeek == DayOfWeek.Sunday)
                {
                    return holiday.AddDays(1); //push foreward to monday
                }
                else
                {
                    return holiday;
                }
        }
    }
}
