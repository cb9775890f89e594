using System;

public static class DateTimeEx
{
    /// <summary>Calendar days from the date to now (see Util.DaysSinceDate).</summary>
    public static int DaysSinceDate(this DateTime date)
    {
        return Util.DaysSinceDate(date);
    }
}
