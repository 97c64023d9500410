/*
 * Finds the start of the day of the latest given weekday on or before a date.
 */
using System;

public static class DateTimeExtensions
{
  public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
  {
      int diff = dt.DayOfWeek - startOfWeek;
      // For example, Sunday (0) with a Monday start gives -1, which wraps to 6 days back.
      if (diff < 0)
      {
          diff += 7;
      }

      return dt.AddDays(-1 * diff).Date;
  }
}
