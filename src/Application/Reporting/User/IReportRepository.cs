/*
 * Storage contract for user reports. Listing is paged by skip and take under a set of parent ids,
 * shaped by recursion, expansion and filter options, and returns a chunk holding a total count
 * beside the page. Save, update and clone each take an account id and return a reference, and
 * template files download by template id.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public interface IReportRepository
    {
        Task DeleteAsync(Guid reportId, CancellationToken cancellationToken);

        Task<ReportTemplateFile> DownloadTemplateFileAsync(Guid templateId, CancellationToken cancellationToken);

        Task<ReportsChunk> ListAsync(IEnumerable<Guid> parentIds, int skip, int take, ReportQueryRecursionOption queryRecursionOption, ReportQueryExpandType queryExpand, ReportQueryFilter queryFilter, CancellationToken cancellationToken);

        Task<Report> GetAsync(Guid reportId, ReportQueryExpandType queryExpand, CancellationToken cancellationToken);

        Task<ReportReference> UpdateAsync(Guid reportId, ReportCreationRequest request, string accountId, CancellationToken cancellationToken);

        Task<ReportReference> CloneAsync(Guid reportId, string accountId, CancellationToken cancellationToken);

        Task<ReportReference> SaveAsync(ReportCreationRequest request, string accountId, CancellationToken cancellationToken);
    }
}
