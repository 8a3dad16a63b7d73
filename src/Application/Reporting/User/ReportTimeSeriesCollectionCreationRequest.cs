/*
 * Input form of ReportTimeSeriesCollection; the list order sets each saved series' zero-based
 * Position.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTimeSeriesCollectionCreationRequest
    {
        public int DataBufferAfter { get; set; }
        public int DataBufferBefore { get; set; }
        public List<ReportTimeSeriesCreationRequest> TimeSeries { get; set; }
    }
}
