/*
 * Setting for how many days of execution logs are kept.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportLogOptions
    {
        public int ExecutionLogDaysKept { get; set; }
    }
}
