/*
 * Own exception type for a template category id that matches none; it carries only a message.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateCategoryNotFoundException : Exception
    {
        public ReportTemplateCategoryNotFoundException(string message)
            : base(message)
        {
        }
    }
}
