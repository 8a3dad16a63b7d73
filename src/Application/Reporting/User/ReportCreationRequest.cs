/*
 * Input for saving or updating a report, passed to the report repository together with an account
 * id. It names the report type and the optional library template by id, where Report holds the
 * resolved objects.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportCreationRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid ParentId { get; set; }
        public ReportPeriod Period { get; set; }
        public TimeSpan? PreviousPeriod { get; set; }
        public TimeSpan? NextPeriod { get; set; }
        public string ReportTypeId { get; set; }
        public string LanguageCode { get; set; }
        public bool? IsCompatibleV1 { get; set; }
        public Guid? LibraryTemplateId { get; set; }
        public ReportTemplate Template { get; set; }
        public ReportTimeSeriesCollectionCreationRequest TimeSeriesCollection { get; set; }
    }
}
