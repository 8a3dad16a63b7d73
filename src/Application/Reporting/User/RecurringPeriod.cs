namespace Lordetro.Em2s.Application.Reporting.User
{
    /// <summary>
    /// The recurring publication times of a period: each period start, plus an offset, in a time zone.
    /// </summary>
    public class RecurringPeriod
    {
        private readonly ReportPeriodType periodType;
        private readonly TimeSpan offset;

        public RecurringPeriod(ReportPeriodType periodType, TimeSpan offset)
        {
            this.periodType = periodType;
            this.offset = offset;
        }

        /// <summary>
        /// The first period start plus offset, in the time zone, that falls after utcNow, in UTC.
        /// </summary>
        public DateTime GetNext(DateTime utcNow, TimeZoneInfo timeZone)
        {
            // utcNow is taken as UTC whatever its Kind.
            var localNow = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcNow, DateTimeKind.Utc), timeZone);
            // Start at least one period back, and back until start plus offset is not after now: an offset of several periods can still fall after now.
            var start = Advance(GetPeriodStart(localNow), -1);
            while (start + offset > localNow)
            {
                start = Advance(start, -1);
            }
            while (true)
            {
                var local = start + offset;
                // Local times skipped by a daylight-saving jump are never used; that period's
                // start is passed over.
                if (!timeZone.IsInvalidTime(local))
                {
                    var next = TimeZoneInfo.ConvertTimeToUtc(local, timeZone);
                    // Example, Week with a 7-hour offset: at Wednesday 10:00 the search starts at
                    // the previous Monday 07:00, passes this Monday 07:00 and returns next Monday
                    // 07:00.
                    if (next > utcNow)
                    {
                        return next;
                    }
                }
                start = Advance(start, 1);
            }
        }

        private DateTime GetPeriodStart(DateTime local)
        {
            // Weeks start on Monday: Sunday gives (0 + 6) % 7 = 6 days back.
            return periodType switch
            {
                ReportPeriodType.Hour => local.Date.AddHours(local.Hour),
                ReportPeriodType.Day => local.Date,
                ReportPeriodType.Week => local.Date.AddDays(-(((int)local.DayOfWeek + 6) % 7)),
                ReportPeriodType.Month => new DateTime(local.Year, local.Month, 1),
                ReportPeriodType.Year => new DateTime(local.Year, 1, 1),
                _ => throw new ArgumentOutOfRangeException(nameof(periodType), periodType, null)
            };
        }

        private DateTime Advance(DateTime start, int count)
        {
            // Year and any other value add years; unknown types have already thrown in
            // GetPeriodStart.
            return periodType switch
            {
                ReportPeriodType.Hour => start.AddHours(count),
                ReportPeriodType.Day => start.AddDays(count),
                ReportPeriodType.Week => start.AddDays(7 * count),
                ReportPeriodType.Month => start.AddMonths(count),
                _ => start.AddYears(count)
            };
        }
    }
}
