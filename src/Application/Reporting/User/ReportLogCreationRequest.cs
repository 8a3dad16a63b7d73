/*
 * Data for one report log entry added through the log repository: start and end times, format,
 * status, and the durations of data retrieval, processing and rendering. It also holds byte and
 * row counts and the reported period.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportLogCreationRequest
    {
        public Guid ReportId { get; set; }
        public DateTime TimeStart { get; set; }
        public DateTime TimeEnd { get; set; }
        public string Format { get; set; }
        public ReportRenderingStatus Status { get; set; }
        public long TimeDataRetrieval { get; set; }
        public long TimeProcessing { get; set; }
        public long TimeRendering { get; set; }
        public int ByteCount { get; set; }
        public int RowCount { get; set; }
        public ReportLogParameters Parameters { get; set; }
    }
}
