/*
 * Thrown by report get, update, clone and delete when no report has the id.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportNotFoundException : Exception
    {
        public ReportNotFoundException(string message)
            : base(message)
        {
        }
    }
}
