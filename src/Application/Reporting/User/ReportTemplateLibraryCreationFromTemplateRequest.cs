/*
 * Name, description and category for a library entry; it names no template itself.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateLibraryCreationFromTemplateRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid CategoryId { get; set; }
    }
}
