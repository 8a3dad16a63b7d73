/*
 * A template with its whole content in memory, unlike ReportTemplateAttachment, which keeps only
 * the size.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateFile
    {
        public Guid TemplateId { get; set; }
        public string FileName { get; set; }
        public ReportTemplateFormat FileFormat { get; set; }
        public byte[] Content { get; set; }
    }
}
