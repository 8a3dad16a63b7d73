/*
 * Storage contract for the report template library: list all, fetch one's metadata or file
 * content, delete by id, and save either from a creation request or from an existing template id
 * plus a request. Both saves return a library reference.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public interface IReportTemplateLibraryRepository
    {
        Task DeleteAsync(Guid templateId, CancellationToken cancellationToken);

        Task<ReportTemplateFile> GetFileAsync(Guid templateId, CancellationToken cancellationToken);

        Task<ReportTemplateLibrary> GetAsync(Guid templateId, CancellationToken cancellationToken);

        Task<ICollection<ReportTemplateLibrary>> GetAllAsync(CancellationToken cancellationToken);

        Task<ReportTemplateLibraryReference> SaveFromTemplateAsync(Guid existingTemplateId, ReportTemplateLibraryCreationFromTemplateRequest request, CancellationToken cancellationToken);

        Task<ReportTemplateLibraryReference> SaveAsync(ReportTemplateLibraryCreationRequest request, CancellationToken cancellationToken);
    }
}
