/*
 * One aggregation for a series; MaximumGap is text such as "01:30:00" and is read back unchanged.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTimeSeriesAggregationCreationRequest
    {
        public ReportAggregationMethodType AggregationMethod { get; set; }
        public bool IncludeDate { get; set; }
        public string MaximumGap { get; set; }
        public ReportPeriod AggregationPeriod { get; set; }
    }
}
