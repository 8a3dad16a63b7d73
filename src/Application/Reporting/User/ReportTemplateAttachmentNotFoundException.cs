/*
 * Thrown for unknown attachment ids, and also once a report has taken the attachment as its
 * template.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateAttachmentNotFoundException : Exception
    {
        public ReportTemplateAttachmentNotFoundException(string message)
            : base(message)
        {
        }
    }
}
