/*
 * Period granularities stored as a byte, from hour to year.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public enum ReportPeriodType : byte
    {
        Hour,
        Day,
        Week,
        Month,
        Year
    }
}
