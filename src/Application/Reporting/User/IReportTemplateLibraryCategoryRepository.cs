/*
 * Storage contract for template library categories: get one or all, delete by id, and save from a
 * creation request, which returns a category reference.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public interface IReportTemplateLibraryCategoryRepository
    {
        Task DeleteAsync(Guid categoryId, CancellationToken cancellationToken);

        Task<ReportTemplateLibraryCategory> GetAsync(Guid categoryId, CancellationToken cancellationToken);

        Task<ICollection<ReportTemplateLibraryCategory>> GetAllAsync(CancellationToken cancellationToken);

        Task<ReportTemplateCategoryReference> SaveAsync(ReportTemplateLibraryCategoryCreationRequest request, CancellationToken cancellationToken);
    }
}
