/*
 * One aggregation of a report time series: position, period, method, date inclusion flag and a
 * maximum gap string.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTimeSeriesAggregation
    {
        public int Position { get; set; }
        public bool IncludeDate { get; set; }
        public ReportPeriod AggregationPeriod { get; set; }
        public ReportAggregationMethodType AggregationMethod { get; set; }
        public string MaximumGap { get; set; }
    }
}
