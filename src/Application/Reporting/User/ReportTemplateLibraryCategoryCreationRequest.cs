/*
 * Input for a new category; the id comes back from saving.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateLibraryCategoryCreationRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
