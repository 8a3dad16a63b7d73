/*
 * Own exception type for a template still in use; it carries only a message.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateStillUsedException : Exception
    {
        public ReportTemplateStillUsedException(string message)
            : base(message)
        {
        }
    }
}
