/*
 * Stores and reads report template library entries through an Entity Framework Core context,
 * mapping database rows to the application's library, category, template and file models. New
 * entries come either from an uploaded Base64 file, whose file name selects the format, or from a
 * copy of an existing report template and its file content. Both creation paths require the chosen
 * category to exist. Each read includes either the category or the file row, so only the file
 * lookup pulls template bytes. Deletion is refused while any report still references the entry,
 * and each write is committed with its own SaveChangesAsync call.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Em2s.Application.Reporting.Repository.Sql;

namespace Lordetro.Em2s.Application.Reporting.User;

internal class ReportTemplateLibraryRepository : IReportTemplateLibraryRepository
{
    /// <summary>
    /// Used only by SaveAsync, to turn the request's file name into a ReportTemplateFormat before
    /// anything touches the database.
    /// </summary>
    private readonly IReportTemplateFileExtensionProvider templateFileExtensionProvider;
    private readonly ReportDbContext dbContext;

    public ReportTemplateLibraryRepository(IReportTemplateFileExtensionProvider templateFileExtensionProvider, ReportDbContext dbContext)
    {
        this.templateFileExtensionProvider = templateFileExtensionProvider ?? throw new ArgumentNullException(nameof(templateFileExtensionProvider));
        this.dbContext = dbContext;
    }

    public async Task DeleteAsync(Guid templateId, CancellationToken cancellationToken)
    {
        // The file row is included so it is tracked along with the entry when the entry is
        // removed. SingleOrDefaultAsync throws if more than one row shares the identifier.
        var templateLibraryDb = await dbContext.TemplatesLibrary
                                               .Include(r => r.TemplateFile)
                                               .Where(template => template.TemplateLibraryId == templateId)
                                               .SingleOrDefaultAsync(cancellationToken);
        if (templateLibraryDb == null)
        {
            throw new ReportTemplateNotFoundException($"The report template file with identifier '{templateId}' was not found in the database.");
        }

        // The lookup runs first, so an unknown identifier is reported as not found rather than as
        // still in use. Reports point at library entries through LibraryTemplateId.
        if (await dbContext.Reports.AsQueryable().AnyAsync(elt => elt.LibraryTemplateId == templateId, cancellationToken))
        {
            throw new ReportTemplateStillUsedException($"The report template with identifier '{templateId}' is used by at least one report and cannot be deleted.");
        }

        // Remove only marks the tracked entry as deleted, and nothing is written until
        // SaveChangesAsync runs.
        dbContext.Remove(templateLibraryDb);
        await dbContext.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Returns the stored bytes with the name and format needed to serve them. The category is not
    /// loaded here because the result does not use it.
    /// </summary>
    public async Task<ReportTemplateFile> GetFileAsync(Guid templateId, CancellationToken cancellationToken)
    {
        var templateLibraryDb = await dbContext.TemplatesLibrary
                                               .Include(r => r.TemplateFile)
                                               .Where(template => template.TemplateLibraryId == templateId)
                                               .SingleOrDefaultAsync(cancellationToken);
        if (templateLibraryDb == null)
        {
            throw new ReportTemplateNotFoundException($"The report template file with identifier '{templateId}' was not found in the database.");
        }

        // Content is read through the TemplateFile navigation, which is loaded only because of the
        // Include above.
        return new ReportTemplateFile
        {
            TemplateId = templateLibraryDb.TemplateLibraryId,
            FileName = templateLibraryDb.FileName,
            FileFormat = templateLibraryDb.FileFormat,
            Content = templateLibraryDb.TemplateFile.Content
        };
    }

    /// <summary>
    /// Returns metadata without file content. The category must be included because its fields are
    /// dereferenced in the mapping below.
    /// </summary>
    public async Task<ReportTemplateLibrary> GetAsync(Guid templateId, CancellationToken cancellationToken)
    {
        var templateLibraryDb = await dbContext.TemplatesLibrary
                                               .Include(r => r.Category)
                                               .Where(template => template.TemplateLibraryId == templateId)
                                               .SingleOrDefaultAsync(cancellationToken);

        if (templateLibraryDb == null)
        {
            throw new ReportTemplateNotFoundException($"The report template with identifier '{templateId}' was not found in the database.");
        }

        // The nested ReportTemplate reuses the library entry's identifier as its TemplateId, since
        // the library row has no separate template id.
        return new ReportTemplateLibrary
        {
            Name = templateLibraryDb.Name,
            TemplateId = templateLibraryDb.TemplateLibraryId,
            Description = templateLibraryDb.Description,
            Category = new ReportTemplateLibraryCategory
            {
                CategoryId = templateLibraryDb.Category.CategoryId,
                Name = templateLibraryDb.Category.Name,
                Description = templateLibraryDb.Category.Description
            },
            Template = new ReportTemplate
            {
                TemplateId = templateLibraryDb.TemplateLibraryId,
                ByteCount = templateLibraryDb.ByteCount,
                DataInLine = templateLibraryDb.DataInLine,
                FileName = templateLibraryDb.FileName,
                FileFormat = templateLibraryDb.FileFormat
            }
        };
    }

    /// <summary>
    /// Loads every entry with its category in one unfiltered query. An empty table yields an empty
    /// list rather than an exception.
    /// </summary>
    public async Task<ICollection<ReportTemplateLibrary>> GetAllAsync(CancellationToken cancellationToken)
    {
        var reportTemplates = await dbContext.TemplatesLibrary
                                             .Include(r => r.Category)
                                             .ToListAsync(cancellationToken);

        var templates = new List<ReportTemplateLibrary>();
        foreach (var reportTemplate in reportTemplates)
        {
            templates.Add(new ReportTemplateLibrary
            {
                Name = reportTemplate.Name,
                TemplateId = reportTemplate.TemplateLibraryId,
                Description = reportTemplate.Description,
                Category = new ReportTemplateLibraryCategory
                {
                    CategoryId = reportTemplate.Category.CategoryId,
                    Name = reportTemplate.Category.Name,
                    Description = reportTemplate.Category.Description
                },
                Template = new ReportTemplate
                {
                    TemplateId = reportTemplate.TemplateLibraryId,
                    ByteCount = reportTemplate.ByteCount,
                    DataInLine = reportTemplate.DataInLine,
                    FileName = reportTemplate.FileName,
                    FileFormat = reportTemplate.FileFormat
                }
            });
        }

        return templates;
    }

    /// <summary>
    /// The category is checked before the source template, so a request where both are missing
    /// fails with the category error. The source is looked up in Templates, not in the library, and
    /// FirstOrDefaultAsync takes the first match if several share the identifier.
    /// </summary>
    public async Task<ReportTemplateLibraryReference> SaveFromTemplateAsync(Guid existingTemplateId, ReportTemplateLibraryCreationFromTemplateRequest request, CancellationToken cancellationToken)
    {
        var categoryDatabase = await dbContext.Categories
                                              .AsQueryable()
                                              .Where(category => category.CategoryId == request.CategoryId)
                                              .SingleOrDefaultAsync(cancellationToken);
        if (categoryDatabase == null)
        {
            throw new ReportTemplateCategoryNotFoundException($"The report template category with identifier '{request.CategoryId}' was not found in the database.");
        }

        var templateDb = await dbContext.Templates
                                        .Include(elt => elt.TemplateFile)
                                        .FirstOrDefaultAsync(elt => elt.TemplateId == existingTemplateId, cancellationToken);
        if (templateDb == null)
        {
            throw new ReportTemplateNotFoundException($"The report template with identifier '{existingTemplateId}' was not found in the database.");
        }

        // Format, inline flag, file name and byte count are copied from the source rather than
        // recomputed. The bytes go into a new file entity, so the library entry owns its own copy
        // of the file row. A null description becomes an empty string.
        var templateLibraryDatabase = new ReportTemplateLibraryDb
        {
            TemplateLibraryId = Guid.NewGuid(),
            Name = request.Name,
            Description = request.Description ?? string.Empty,
            Category = categoryDatabase,
            FileFormat = templateDb.FileFormat,
            DataInLine = templateDb.DataInLine,
            FileName = templateDb.FileName,
            ByteCount = templateDb.ByteCount,
            TemplateFile = new ReportTemplateLibraryFileDb { Content = templateDb.TemplateFile.Content }
        };

        await dbContext.AddAsync(templateLibraryDatabase, cancellationToken);
        await dbContext.SaveChangesAsync(cancellationToken);

        // Only the new identifier is returned; callers read the entry back through GetAsync or
        // GetFileAsync.
        return new ReportTemplateLibraryReference
        {
            Id = templateLibraryDatabase.TemplateLibraryId
        };
    }

    /// <summary>
    /// Not marked async, so an unsupported extension throws ArgumentException directly to the
    /// caller before any task or query is started. Valid requests continue in SaveInternalAsync.
    /// </summary>
    public Task<ReportTemplateLibraryReference> SaveAsync(ReportTemplateLibraryCreationRequest request, CancellationToken cancellationToken)
    {
        if (!templateFileExtensionProvider.TryGetFileFormat(request.FileName, out var fileFormat))
        {
            throw new ArgumentException($"The template file extension '{request.FileName}' is not supported.");
        }

        return SaveInternalAsync(request, fileFormat, cancellationToken);
    }

    private async Task<ReportTemplateLibraryReference> SaveInternalAsync(ReportTemplateLibraryCreationRequest request, ReportTemplateFormat fileFormat, CancellationToken cancellationToken)
    {
        // As in SaveFromTemplateAsync, the category must already exist; the entry references that
        // tracked row and does not create a new one.
        var categoryDatabase = await dbContext.Categories
                                              .AsQueryable()
                                              .Where(category => category.CategoryId == request.CategoryId)
                                              .SingleOrDefaultAsync(cancellationToken);
        if (categoryDatabase == null)
        {
            throw new ReportTemplateCategoryNotFoundException($"The category identifier '{request.CategoryId}' was not found in database.");
        }

        // Decoding happens after the category check, so invalid Base64 raises FormatException only
        // once the category is known to exist.
        var content = Convert.FromBase64String(request.Content);
        // ByteCount is the decoded length, not the length of the Base64 text; for example, "AAAA"
        // decodes to 3 bytes, giving ByteCount 3.
        var templateLibraryDatabase = new ReportTemplateLibraryDb
        {
            TemplateLibraryId = Guid.NewGuid(),
            Name = request.Name,
            Description = request.Description ?? string.Empty,
            Category = categoryDatabase,
            FileFormat = fileFormat,
            DataInLine = request.DataInLine,
            FileName = request.FileName,
            ByteCount = content.Length,
            TemplateFile = new ReportTemplateLibraryFileDb { Content = content }
        };

        // Adding the entry also adds its new file entity. The category was loaded by a tracking
        // query, so it stays attached as an existing row and is not inserted again.
        await dbContext.AddAsync(templateLibraryDatabase, cancellationToken);
        await dbContext.SaveChangesAsync(cancellationToken);

        // As with copies, the caller gets the identifier generated above, which is valid once
        // SaveChangesAsync has completed.
        return new ReportTemplateLibraryReference
        {
            Id = templateLibraryDatabase.TemplateLibraryId
        };
    }
}
