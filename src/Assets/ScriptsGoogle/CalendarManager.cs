/*
 * Keeps a shared last-refresh time and turns strict year-month-day strings into DateTime values
 * using the invariant culture; any other layout makes ParseExact throw a FormatException.
 */
using System;
using System.Globalization;
using UnityEngine;

public class CalendarManager : MonoBehaviour
{
    public static DateTime lastRefresh;

    public class Calendar
    {
        public static DateTime ConvertToDateTime(string date)
        {
            return DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
