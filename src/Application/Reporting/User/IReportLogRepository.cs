/*
 * Storage contract for report logs: reading a report's logs, adding one from a request, and
 * removing old entries.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public interface IReportLogRepository
    {
        Task<ICollection<ReportLog>> GetLogsAsync(Guid reportId, CancellationToken cancellationToken);

        Task AddLogsAsync(ReportLogCreationRequest request, CancellationToken cancellationToken);

        Task RemoveOldLogEntries(CancellationToken cancellationToken);
    }
}
