/*
 * Converts a ReportPeriod to a RecurringPeriod, keeping its period type and using TimeSpan.Zero
 * when Offset is null.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public static class RecurringPeriodExtensions
    {
        public static RecurringPeriod ToRecurringPeriod(this ReportPeriod period)
        {
            return new RecurringPeriod(period.PeriodType, period.Offset ?? TimeSpan.Zero);
        }
    }
}
