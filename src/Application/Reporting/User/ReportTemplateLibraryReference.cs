/*
 * Refers to a library template by its id alone.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateLibraryReference
    {
        public Guid Id { get; set; }
    }
}
