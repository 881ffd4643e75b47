using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace MidaDor
{
    /// <summary>
    /// A date that moves by business days: Saturdays, Sundays and the dates of the holiday table
    /// are skipped. With XDateTimeType.Calendar every day counts.
    /// </summary>
    public class XDateTime
    {
        private HashSet<DateTime> holidays = new HashSet<DateTime>();

        public XDateTime()
        {
            Date = DateTime.Today;
            DateType = XDateTimeType.Business;
        }

        /// <summary>
        /// dateText is read in the current culture, as DateTime.ToString writes it; the time of
        /// day is dropped.
        /// </summary>
        public XDateTime(string dateText, XDateTimeType dateType)
        {
            Date = DateTime.Parse(dateText, CultureInfo.CurrentCulture).Date;
            DateType = dateType;
        }

        public DateTime Date { get; set; }

        public XDateTimeType DateType { get; set; }

        /// <summary>
        /// The holiday table as CSVtoHashtable reads it: each key is a date, yyyyMMdd or any form
        /// DateTime reads (a key that is no date is left out).
        /// </summary>
        public Hashtable Holidays
        {
            set
            {
                holidays = new HashSet<DateTime>();
                if (value == null)
                    return;
                foreach (object key in value.Keys)
                {
                    DateTime holiday;
                    string text = key.ToString().Trim();
                    if (DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out holiday)
                        || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out holiday))
                    {
                        holidays.Add(holiday.Date);
                    }
                }
            }
        }

        public bool IsBusinessDay(DateTime date)
        {
            return date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday && !holidays.Contains(date.Date);
        }

        /// <summary>
        /// Moves the date by days business days: back when negative, forward when positive; 0
        /// leaves it as it is.
        /// </summary>
        public void AddBusinessDays(short days)
        {
            if (DateType == XDateTimeType.Calendar)
            {
                Date = Date.AddDays(days);
                return;
            }

            int step = days < 0 ? -1 : 1;
            for (int moved = 0; moved < Math.Abs((int)days); )
            {
                Date = Date.AddDays(step);
                if (IsBusinessDay(Date))
                    moved++;
            }
        }

        /// <summary>
        /// The date itself when it is a business day, otherwise the last business day before it.
        /// </summary>
        public void LatestBusinessDay()
        {
            while (DateType != XDateTimeType.Calendar && !IsBusinessDay(Date))
            {
                Date = Date.AddDays(-1);
            }
        }
    }
}
