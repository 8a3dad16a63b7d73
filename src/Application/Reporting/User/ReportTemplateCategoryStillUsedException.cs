/*
 * Own exception type for a template category still in use; it carries only a message.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateCategoryStillUsedException : Exception
    {
        public ReportTemplateCategoryStillUsedException(string message)
            : base(message)
        {
        }
    }
}
