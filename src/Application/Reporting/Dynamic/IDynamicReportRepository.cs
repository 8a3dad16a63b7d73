/*
 * Storage contract for dynamic reports: filtered listing, lookup by id that can return null,
 * upsert returning a report, and delete returning a bool.
 */
namespace Lordetro.Em2s.Application.Reporting.Dynamic
{
    public interface IDynamicReportRepository
    {
        Task<IReadOnlyCollection<DynamicReport>> GetAllAsync(DynamicReportQuery query, CancellationToken cancellationToken = default);

        Task<DynamicReport?> GetAsync(Guid id, CancellationToken cancellationToken = default);

        Task<DynamicReport> UpsertAsync(DynamicReport report, CancellationToken cancellationToken = default);

        Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default);
    }
}
