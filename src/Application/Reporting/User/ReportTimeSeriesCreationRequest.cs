/*
 * Input for one report time series: its data source, how values display, flags for what else to
 * include, and an array of aggregation requests. DataSource is typed as the base ReportDataSource,
 * so JsonDataSourceConverter, when registered, records its concrete subtype in JSON.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTimeSeriesCreationRequest
    {
        public ReportDataSource DataSource { get; set; }
        public ReportTimeSeriesDisplayValueType DisplayValueType { get; set; }
        public bool IncludeDate { get; set; }
        public bool IncludeDataComment { get; set; }
        public bool IncludeDataQuality { get; set; }
        public bool IncludeDataValidity { get; set; }
        public bool IncludeNextData { get; set; }
        public bool IncludePreviousData { get; set; }
        public bool IncludeTimeSeriesInfos { get; set; }
        public ReportTimeSeriesAggregationCreationRequest[] Aggregations { get; set; }
    }
}
