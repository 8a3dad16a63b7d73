/*
 * Full report definition as the repository returns it: descriptive fields, a period with optional
 * spans before and after it, audit names and dates, time series, supported and default formats,
 * and a template or library template.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class Report
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid ParentId { get; set; }
        public ReportPeriod Period { get; set; }
        public TimeSpan? PreviousPeriod { get; set; }
        public TimeSpan? NextPeriod { get; set; }
        /// <summary>
        /// Holds a resolved IReportType object, whereas ReportCreationRequest carries only the
        /// type's string id.
        /// </summary>
        public IReportType ReportType { get; set; }
        public string LanguageCode { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string LastModifiedBy { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public ReportTimeSeriesCollection TimeSeriesCollection { get; set; }
        public bool IsPersonal { get; set; }
        public int VersionNumber { get; set; }
        /// <summary>
        /// Nullable, unlike the other flag, so it can be left unset.
        /// </summary>
        public bool? IsCompatibleV1 { get; set; }
        public ReportFileFormat[] SupportedFormats { get; set; }
        public ReportFileFormat DefaultGenerationFormat { get; set; }
        public ReportTemplate Template { get; set; }
        public ReportTemplateLibrary TemplateLibrary { get; set; }
    }
}
