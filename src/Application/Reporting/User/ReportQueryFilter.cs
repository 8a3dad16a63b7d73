/*
 * Criteria passed to report listing: name, type id and period type strings.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportQueryFilter
    {
        public string ReportName { get; set; }
        public string ReportTypeId { get; set; }
        public IEnumerable<string> ReportPeriodTypes { get; set; }
    }
}
