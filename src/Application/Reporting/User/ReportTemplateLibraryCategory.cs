/*
 * A named grouping of library templates; library entries point to it by CategoryId.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateLibraryCategory
    {
        public Guid CategoryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
