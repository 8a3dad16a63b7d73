/*
 * Start and end of the report period recorded in a log.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportLogParameters
    {
        public DateTime PeriodStart { get; set; }
        public DateTime PeriodEnd { get; set; }
    }
}
