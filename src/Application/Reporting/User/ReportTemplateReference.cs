/*
 * Refers to a report template by its id alone.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateReference
    {
        public Guid Id { get; set; }
    }
}
