/*
 * Period type with an optional offset; as a record it compares by value.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public record ReportPeriod
    {
        public ReportPeriodType PeriodType { get; set; }
        public TimeSpan? Offset { get; set; }
    }
}
