/*
 * Template attachment plus the DataInLine flag, which is also set on library creation requests.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplate : ReportTemplateAttachment
    {
        public bool DataInLine { get; set; }
    }
}
