/*
 * A library entry: a named, described template filed under one category, with the template's own
 * details.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateLibrary
    {
        public Guid TemplateId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ReportTemplateLibraryCategory Category { get; set; }
        public ReportTemplate Template { get; set; }
    }
}
