using System;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Calendar difference between two dates in whole years, then months, then days. Days are those
    /// left over after the whole months; an earlier first date gives negative parts.
    /// </summary>
    public class DateDifference
    {
        public DateDifference(DateTime toDate, DateTime fromDate)
        {
            int sign = 1;
            if (toDate < fromDate)
            {
                DateTime swap = toDate;
                toDate = fromDate;
                fromDate = swap;
                sign = -1;
            }

            int years = toDate.Year - fromDate.Year;
            int months = toDate.Month - fromDate.Month;
            int days = toDate.Day - fromDate.Day;
            // A day is only whole once the time of day has been reached again.
            if (toDate.TimeOfDay < fromDate.TimeOfDay)
            {
                days--;
            }
            if (days < 0)
            {
                months--;
                DateTime previousMonth = toDate.AddMonths(-1);
                days += DateTime.DaysInMonth(previousMonth.Year, previousMonth.Month);
            }
            if (months < 0)
            {
                years--;
                months += 12;
            }

            Years = sign * years;
            Months = sign * months;
            Days = sign * days;
        }

        public int Years { get; private set; }

        public int Months { get; private set; }

        public int Days { get; private set; }
    }
}
