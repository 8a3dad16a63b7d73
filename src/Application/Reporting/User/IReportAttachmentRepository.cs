/*
 * Storage contract for report template attachments keyed by template id: save a named file's bytes
 * to get a reference, fetch metadata or file content, delete one, and purge against a retention
 * time, returning an int.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public interface IReportAttachmentRepository
    {
        Task DeleteAsync(Guid templateId, CancellationToken cancellationToken);

        Task<ReportTemplateFile> DownloadFileAsync(Guid templateId, CancellationToken cancellationToken);

        Task<ReportTemplateAttachment> GetAsync(Guid templateId, CancellationToken cancellationToken);

        Task<ReportTemplateReference> SaveAsync(string fileName, byte[] content, CancellationToken cancellationToken);

        Task<int> PurgeAsync(DateTime retentionTime, CancellationToken cancellationToken);
    }
}
