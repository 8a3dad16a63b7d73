/*
 * An uploaded template described without its bytes: id, name, size in bytes and recognized format.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateAttachment
    {
        public Guid TemplateId { get; set; }
        public string FileName { get; set; }
        public int ByteCount { get; set; }
        public ReportTemplateFormat FileFormat { get; set; }
    }
}
