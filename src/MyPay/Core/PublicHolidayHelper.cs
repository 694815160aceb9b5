/*
 * Builds a date-sorted display list of public holidays from the list assigned to PublicHolidays.
 * Each holiday is flagged as past, nearest upcoming, this year or a later year, and is given a day
 * count and a formatted date. Separator rows are inserted wherever the year changes. SetupList
 * does all of this work, and afterwards NearestUpcomingEventIndex holds the position of the first
 * upcoming holiday.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyPay.Common.Model.LeaveRequest;

namespace MyPay.Core
{
    public class PublicHolidayHelper
    {
        private IList<PublicHolidayInfo> _publicHolidays;
        private const string HolidayDateFormat = "dddd d{0} MMMM yyyy";

        public IList<PublicHolidayInfo> PublicHolidays
        {
            get
            {
                return _publicHolidays;
            }
            set
            {
                SetupList(value);
            }
        }

        public int NearestUpcomingEventIndex { get; set; }

        public PublicHolidayHelper()
        {
        }

        /// <summary>
        /// Rebuilds everything on each assignment, and an empty input leaves an empty list with an
        /// index of -1. The given items are flagged and added by reference, so the caller's objects
        /// change too.
        /// </summary>
        private void SetupList(IList<PublicHolidayInfo> publicHolidays)
        {
            NearestUpcomingEventIndex = -1;
            _publicHolidays = new List<PublicHolidayInfo>();

            if (publicHolidays.Count == 0)
            {
                return;
            }

            var sortedholidaysList = publicHolidays.OrderBy(x => x.AtDate).ToList();
            var i = 0;
            // Because the tracked year starts at the first holiday's year, no separator comes
            // before the first group.
            var holidaysCurrentYear = Convert.ToDateTime(sortedholidaysList[0].AtDate).Year;
            var currentYear = DateTime.Today.Year;
            var currentDate = DateTime.Today;

            foreach (var item in sortedholidaysList)
            {
                item.Date = Convert.ToDateTime(item.AtDate);
                if (item.Date < currentDate)
                {
                    item.IsPassed = true;
                }
                else
                {
                    if (NearestUpcomingEventIndex == -1)
                    {
                        NearestUpcomingEventIndex = i;
                        item.IsClosestEvent = true;
                    }
                    else
                    {
                        // Later holidays that fall on the same calendar day as the nearest one are
                        // also marked closest.
                        if (sortedholidaysList[NearestUpcomingEventIndex].Date.Date == item.Date.Date)
                        {
                            item.IsClosestEvent = true;
                        }
                    }
                }

                // The counter keeps pace with sortedholidaysList, not with _publicHolidays, so
                // NearestUpcomingEventIndex points into the sorted list, which does not include
                // separator rows.
                i++;

                if (item.Date.Year == currentYear)
                {
                    item.IsInCurrentYear = true;
                }
                else if (item.Date.Year > currentYear)
                {
                    item.IsInFutureYear = true;
                }

                // The label depends on the year being left and the year being entered. With today
                // in 2024: going from 2023 to 2024 gives "LAST YEAR", 2024 to 2025 gives "NEXT
                // YEAR", 2022 to 2023 gives "2022", and 2025 to 2026 gives "2026".
                if (holidaysCurrentYear != item.Date.Year)
                {
                    var formattedYear = string.Empty;

                    if (holidaysCurrentYear < currentYear - 1)
                    {
                        formattedYear = (item.Date.Year - 1).ToString();
                    }
                    else if (item.Date.Year > currentYear + 1)
                    {
                        formattedYear = item.Date.Year.ToString();
                    }
                    else if (holidaysCurrentYear == currentYear - 1)
                    {
                        formattedYear = "LAST YEAR";
                    }
                    else
                    {
                        formattedYear = "NEXT YEAR";
                    }

                    holidaysCurrentYear = item.Date.Year;
                    _publicHolidays.Add(new PublicHolidayInfo()
                    {
                        SeparateItem = true,
                        FormattedDate = formattedYear
                    });
                }

                // The absolute value makes past and future days count the same way, so a holiday
                // three days ago and one three days ahead both read "3".
                item.DayCounter = Math.Abs((item.Date - DateTime.Today).Days).ToString();
                // The date format keeps {0} as literal text, for example "Monday 1{0} January
                // 2024". string.Format then fills it with GetDaySuffix's result, and the whole
                // string is upper-cased.
                item.FormattedDate = string.Format(item.Date.ToString(HolidayDateFormat), item.Date.Day.GetDaySuffix(false)).ToUpper();
                _publicHolidays.Add(item);
            }
        }
    }
}
