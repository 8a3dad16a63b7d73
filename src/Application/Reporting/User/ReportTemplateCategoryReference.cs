/*
 * Refers to a template library category by its id alone.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateCategoryReference
    {
        public Guid Id { get; set; }
    }
}
