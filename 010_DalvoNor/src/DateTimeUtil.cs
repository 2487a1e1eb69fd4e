/*
 * Converts between DateTime and a year/month/day text form with an optional space-separated
 * hour:minute:second part; text from GetDateTimeString is accepted by ParseDateTimeString.
 */
using System;

public class DateTimeUtil
{

    public static DateTime ParseDateTimeString(String dateTime)
    {
	    char[] delimiters = { ' ' };
	    dateTime = dateTime.Trim();
	    // Repeated spaces are dropped, so the first token is the date and the second, if any, the
	    // time; later tokens are ignored.
	    string[] dateTimes = dateTime.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
	    String dateStr = dateTimes[0];
	    String timeStr = null;
	    if (dateTimes.Length > 1)
		    timeStr = dateTimes[1];
	    char[] delim2 = { '/' };
	    string[] dateArr = dateStr.Split(delim2, StringSplitOptions.RemoveEmptyEntries);
	    char[] delim3 = { ':' };
	    string[] timeArr = null;
	    if (timeStr != null)
	    {
		    timeArr = timeStr.Split(delim3, StringSplitOptions.RemoveEmptyEntries);
	    }

	    int year = int.Parse(dateArr[0]);
	    int month = int.Parse(dateArr[1]);
	    int day = int.Parse(dateArr[2]);

	    int hours = 0;
	    int minutes = 0;
	    int seconds = 0;

	    // A time part must have all three fields; with no time part the result is midnight.
	    if(timeArr != null)
	    {
		    hours = int.Parse(timeArr[0]);
		    minutes = int.Parse(timeArr[1]);
		    seconds = int.Parse(timeArr[2]);
	    }

	    return new DateTime(year, month, day, hours, minutes, seconds);
    }

    public static string GetDateTimeString(DateTime date, bool includeTime)
    {
	    String dateTime = null;
	    // Fields are not zero-padded, so month 3 gives 3, which int.Parse reads the same as 03.
	    dateTime = date.Year + "/" + date.Month + "/" + date.Day;
	    if (includeTime)
	    {
		    dateTime = dateTime + " " + date.Hour + ":" + date.Minute + ":" + date.Second;
	    }
	    return dateTime;
    }
}
