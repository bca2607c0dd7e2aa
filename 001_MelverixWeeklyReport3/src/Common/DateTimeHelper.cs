/*
 * Wraps System.Globalization.ISOWeek to turn years, week numbers and months into Monday-to-Sunday
 * week ranges; GetWeekListOfMonth assigns each ISO week to the month that holds its Thursday.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Melverix.WeeklyReport3.Common
{
    /// <summary>
    /// 日期帮助类，周按 ISO 8601 计算（周一为一周之始）
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// 取某年第几周的周一和周日（零点）
        /// </summary>
        public static void GetWeek(int year, int weekOfYear, out DateTime monday, out DateTime sunday)
        {
            // Year 2024, week 1 gives Monday 2024-01-01 and Sunday 2024-01-07; an out-of-range
            // week number makes ISOWeek throw.
            monday = ISOWeek.ToDateTime(year, weekOfYear, DayOfWeek.Monday);
            sunday = monday.AddDays(6);
        }

        /// <summary>
        /// 取日期所在的周数
        /// </summary>
        public static int GetWeekOfYear(DateTime date)
        {
            return ISOWeek.GetWeekOfYear(date);
        }

        /// <summary>
        /// 取某年的周数
        /// </summary>
        public static int GetYearWeekCount(int year)
        {
            return ISOWeek.GetWeeksInYear(year);
        }

        /// <summary>
        /// 取某月的周列表：周四落在该月的周属于该月
        /// </summary>
        public static List<Week> GetWeekListOfMonth(int year, int month)
        {
            var weekList = new List<Week>();
            var thursday = new DateTime(year, month, 1);
            while (thursday.DayOfWeek != DayOfWeek.Thursday)
            {
                thursday = thursday.AddDays(1);
            }
            // January 2021 starts on a Friday, so the first Thursday is the 7th and the list holds
            // the weeks starting 4, 11, 18 and 25 January; the week of 28 December 2020 goes to
            // December instead.
            for (; thursday.Month == month; thursday = thursday.AddDays(7))
            {
                var monday = thursday.AddDays(-3);
                weekList.Add(new Week
                {
                    WeekOfYear = ISOWeek.GetWeekOfYear(thursday),
                    Monday = monday,
                    Sunday = monday.AddDays(6),
                    CurrentWeek = DateTime.Today >= monday && DateTime.Today <= monday.AddDays(6)
                });
            }
            return weekList;
        }
    }
}
