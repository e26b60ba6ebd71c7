/*
 * Date stores a calendar day as one int whose decimal digits read yyyyMMdd, so any time of day is
 * dropped when a value comes in. Every property and method unpacks that int to a System.DateTime
 * through DateFromValue, works on the DateTime, and relies on the implicit DateTime-to-Date
 * conversion to pack the result again. Equality compares the packed ints directly.
 */
using System;

public struct Date
{
    /// <summary>
    /// Holds year*10000 + month*100 + day, so two Dates built from different times on the same day
    /// hold equal values.
    /// </summary>
    private int _value;
    public Date(System.DateTime value)
    { _value = DateToValue(value); }

    public Date(int Year, int Month, int Day)
    { _value = DateToValue(new System.DateTime(Year, Month, Day)); }

    public Date(Date value)
    { _value = value._value; }

    public static Date Today
    { get { return System.DateTime.Now; } }

    private System.DateTime DateTime
    {
        get { return DateFromValue(_value); }
        set { _value = DateToValue(value); }
    }

    public int Day
    { get { return DateTime.Day; } }


    public int DayOfYear
    { get { return DateTime.DayOfYear; } }

    public System.DayOfWeek DayOfWeek
    { get { return DateTime.DayOfWeek; } }

    public int Month
    { get { return DateTime.Month; } }

    public int Year
    { get { return DateTime.Year; } }
    /// <summary>
    /// Start day of the week for the specified week
    /// </summary>
    public Date FirstDayOfWeek(Date week)
    {
        System.DateTime Result = week;
        // Steps back one day at a time, at most six times, so a Monday comes back unchanged and
        // Monday counts as the start of the week.
        while (Result.DayOfWeek != System.DayOfWeek.Monday)
        { Result = Result.AddDays(-1); }
        return Result;
    }

    /// <summary>
    /// Start day of the week for the current date
    /// </summary>
    public Date FirstDayOfWeek()
    {
        System.DateTime Result = Date.DateFromValue(_value);
        while (Result.DayOfWeek != System.DayOfWeek.Monday)
        { Result = Result.AddDays(-1); }
        return Result;
    }

    public Date LastDayOfWeek(Date week)
    {
        System.DateTime Result = week;
        // Steps forward to Sunday, at most six steps, so a Sunday input is returned unchanged.
        while (Result.DayOfWeek != System.DayOfWeek.Sunday)
        { Result = Result.AddDays(1); }
        return Result;
    }

    public Date LastDayOfWeek()
    {
        System.DateTime Result = Date.DateFromValue(_value);
        while (Result.DayOfWeek != System.DayOfWeek.Sunday)
        { Result = Result.AddDays(1); }
        return Result;
    }

    public int DiffDays(Date value)
    {
        // Subtracts this from the argument, so a later argument gives a positive count.
        // TimeSpan.Days drops any partial day.
        return ((System.DateTime)value - this.DateTime).Days;
    }

    public int DiffWeeks(Date value)
    {
        return ((System.DateTime)value - this.DateTime).Days / 7;
    }

    public int DiffMonths(Date value)
    {
        // Months are taken as 30 days with integer division, which truncates toward zero: a 45-day
        // difference gives 1, and -45 gives -1.
        return ((System.DateTime)value - this.DateTime).Days / 30;
    }

    public System.TimeSpan Diff(Date value)
    {
        return (System.DateTime)value - this.DateTime;
    }


    public static string MonthString(int Month)
    {
        switch (Month)
        {
            case 1:
                return "January";
            case 2:
                return "February";
            case 3:
                return "March";
            case 4:
                return "April";
            case 5:
                return "May";
            case 6:
                return "June";
            case 7:
                return "July";
            case 8:
                return "August";
            case 9:
                return "September";
            case 10:
                return "October";
            case 11:
                return "November";
            case 12:
                return "December";
            default:
                return "";
        }
    }
    #region Casting

    public static implicit operator Date(System.DateTime Value)
    { return new Date(Value); }

    public static implicit operator System.DateTime(Date Value)
    { return Date.DateFromValue(Value); }

    public static implicit operator Date(int Value)
    { return Date.DateFromValue(Value); }

    /// <summary>
    /// Packing the unpacked DateTime again yields the same yyyyMMdd int as _value.
    /// </summary>
    public static implicit operator int(Date Value)
    { return Date.DateToValue(Value); }

    /// <summary>
    /// Dates are equal when their packed day values match, with no time component to compare.
    /// </summary>
    public static bool operator ==(Date left, Date right)
    { return (left._value == right._value); }

    public static bool operator !=(Date left, Date right)
    { return (left._value != right._value); }

    public static Date operator ++(Date Value)
    { return Value.AddDays(1); }

    public static Date operator --(Date Value)
    { return Value.AddDays(-1); }
    #endregion

    #region Conversion
    private static int DateToValue(System.DateTime value)
    {
        // Writes the date as eight digits through the yyyyMMdd pattern and parses them back as an
        // int.
        return int.Parse(value.ToString("yyyyMMdd"));
    }

    private static System.DateTime DateFromValue(int value)
    {
        // The appended zeros keep all three Substring calls in range even for values with fewer
        // than eight digits. Only the first eight characters are read.
        string svalue = value.ToString() + "00000000";
        int year = int.Parse(svalue.Substring(0, 4));
        int month = int.Parse(svalue.Substring(4, 2));
        int day = int.Parse(svalue.Substring(6, 2));
        return new System.DateTime(year, month, day);
    }

    private static System.DateTime DateFromValue(Date value)
    {
        return DateFromValue(value._value);
    }

    #endregion


    public string ToString(string Format)
    {
        return DateTime.ToString(Format);
    }

    public string ToString(System.IFormatProvider Format)
    {
        return DateTime.ToString(Format);
    }

    public string ToString()
    {
        // Returns the packed digits rather than a formatted date, unlike the other ToString
        // overloads.
        return _value.ToString();
    }


    public string ToLongDateString()
    { return DateTime.ToLongDateString(); }

    public string ToShortDateString()
    { return DateTime.ToString("yyyy.MM.dd"); }

    /// <summary>
    /// The invariant culture keeps the slash separators whatever the current culture is.
    /// </summary>
    public string ToSQLString()
    { return DateTime.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture); }




    public Date AddDays(int Days)
    { return Date.DateFromValue(_value).AddDays(Days); }

    public Date AddWeekDays(int WeekDays)
    {
        int I = 0;
        int increment = 1;
        if (WeekDays < 0) increment = -1;
        // Starts from the packed int, which the implicit int-to-Date conversion turns back into a
        // Date.
        Date Result = this._value;
        // Only Monday to Friday steps count toward the total, and the sign of WeekDays sets the
        // direction. From a Friday, AddWeekDays(1) passes Saturday and Sunday uncounted and stops
        // on Monday. An argument of 0 returns the same day.
        while (I != WeekDays)
        {
            Result = Result.AddDays(increment);
            if ((Result.DayOfWeek != System.DayOfWeek.Saturday) && (Result.DayOfWeek != System.DayOfWeek.Sunday))
                I += increment;
        }
        return Result;
    }

    public Date AddMonths(int Months)
    { return Date.DateFromValue(_value).AddMonths(Months); }

    /// <summary>
    /// Adds Weeks times seven days as a TimeSpan.
    /// </summary>
    public Date AddWeeks(int Weeks)
    { return Date.DateFromValue(_value).Add(System.TimeSpan.FromDays(Weeks * 7)); }

    public Date AddYears(int Years)
    { return Date.DateFromValue(_value).AddYears(Years); }
}
