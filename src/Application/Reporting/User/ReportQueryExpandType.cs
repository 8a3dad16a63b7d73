/*
 * None leaves a report's time series unloaded; All loads them.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public enum ReportQueryExpandType
    {
        None,
        All
    }
}
