/*
 * Buffers and ordered series of a report; TimeSeries is null when the report is read with expand
 * None.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTimeSeriesCollection
    {
        public int DataBufferAfter { get; set; }
        public int DataBufferBefore { get; set; }
        public List<ReportTimeSeries> TimeSeries { get; set; }
    }
}
