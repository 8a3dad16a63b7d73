/*
 * Outcome of one rendering run, as stored in a report log.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public enum ReportRenderingStatus
    {
        Succeeded,
        Failed
    }
}
