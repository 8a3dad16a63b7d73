/*
 * Thrown when a template file is downloaded by an id that matches none.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateNotFoundException : Exception
    {
        public ReportTemplateNotFoundException(string message)
            : base(message)
        {
        }
    }
}
