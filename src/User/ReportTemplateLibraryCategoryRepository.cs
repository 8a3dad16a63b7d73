/*
 * Manages template library categories through the EF Core report context, mapping each stored row
 * to the ReportTemplateLibraryCategory model. Lookups and deletion find a category by identifier
 * and throw a not-found exception when it is absent. Deletion also checks the template library and
 * refuses while any template still points to the category. Creation assigns the new identifier
 * itself and returns it as a reference.
 */
using Microsoft.EntityFrameworkCore;

using Lordetro.Em2s.Application.Reporting.Repository.Sql;

namespace Lordetro.Em2s.Application.Reporting.User
{
    internal class ReportTemplateLibraryCategoryRepository : IReportTemplateLibraryCategoryRepository
    {
        private readonly ReportDbContext dbContext;

        public ReportTemplateLibraryCategoryRepository(ReportDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task DeleteAsync(Guid categoryId, CancellationToken cancellationToken)
        {
            var categoryDb = await dbContext.Categories.AsQueryable()
                                        .Where(category => category.CategoryId == categoryId)
                                        .SingleOrDefaultAsync(cancellationToken);

            if (categoryDb == null)
            {
                throw new ReportTemplateCategoryNotFoundException($"The report category with identifier '{categoryId}' was not found in the database.");
            }

            // This check runs only after the category is known to exist, so an unknown identifier
            // raises the not-found exception rather than this one. AnyAsync only asks whether a
            // match exists and loads no templates.
            var templateWithCategory = await dbContext.TemplatesLibrary.AsQueryable()
                .Where(template => template.Category.CategoryId == categoryId)
                .AnyAsync(cancellationToken);

            if (templateWithCategory)
            {
                throw new ReportTemplateCategoryStillUsedException($"Some templates in library are attached to this category '{categoryId}'.");
            }

            this.dbContext.Remove(categoryDb);
            await dbContext.SaveChangesAsync(cancellationToken);
        }

        public async Task<ReportTemplateLibraryCategory> GetAsync(Guid categoryId, CancellationToken cancellationToken)
        {
            var categoryDb = await dbContext.Categories.AsQueryable()
                        .Where(category => category.CategoryId == categoryId)
                        .SingleOrDefaultAsync(cancellationToken);

            if (categoryDb == null)
            {
                throw new ReportTemplateCategoryNotFoundException($"The report category with identifier '{categoryId}' was not found in the database.");
            }

            return new ReportTemplateLibraryCategory
            {
                CategoryId = categoryDb.CategoryId,
                Name = categoryDb.Name,
                Description = categoryDb.Description
            };
        }

        public async Task<ICollection<ReportTemplateLibraryCategory>> GetAllAsync(CancellationToken cancellationToken)
        {
            // The whole table is loaded first and then converted in memory with List.ConvertAll,
            // so an empty table yields an empty collection.
            return (await dbContext.Categories.AsQueryable()
                                .ToListAsync(cancellationToken))
                                .ConvertAll(category => new ReportTemplateLibraryCategory
                                {
                                    CategoryId = category.CategoryId,
                                    Name = category.Name,
                                    Description = category.Description
                                });
        }

        public async Task<ReportTemplateCategoryReference> SaveAsync(ReportTemplateLibraryCategoryCreationRequest request, CancellationToken cancellationToken)
        {
            var templateLibraryCategoryDb = new ReportTemplateLibraryCategoryDb
            {
                CategoryId = Guid.NewGuid(),
                Name = request.Name,
                Description = request.Description ?? ""
            };
            await this.dbContext.AddAsync(templateLibraryCategoryDb, cancellationToken);
            await dbContext.SaveChangesAsync(cancellationToken);
            return new ReportTemplateCategoryReference { Id = templateLibraryCategoryDb.CategoryId };
        }
    }
}
