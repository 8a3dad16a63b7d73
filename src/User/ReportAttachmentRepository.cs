/*
 * Stores report template attachments through the EF Core report context, with the file bytes of
 * each attachment in a separate row from its metadata. Saving first checks the file name with the
 * template extension provider. It then writes both rows, with a creation timestamp from the time
 * service. Reads, downloads and deletes each look up one attachment by template identifier and
 * throw a not-found exception when there is none. Purging removes all attachments created before a
 * cutoff in a single database statement.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.EntityFrameworkCore;

using RallavikSystems.Em2s;

using Lordetro.Em2s.Application.Reporting.Repository.Sql;

namespace Lordetro.Em2s.Application.Reporting.User
{
    internal class ReportAttachmentRepository : IReportAttachmentRepository
    {
        private readonly IReportTemplateFileExtensionProvider templateFileExtensionProvider;
        private readonly ITimeService timeService;
        private readonly ReportDbContext dbContext;

        public ReportAttachmentRepository(ReportDbContext dbContext,
            IReportTemplateFileExtensionProvider templateFileExtensionProvider,
            ITimeService timeService)
        {
            this.dbContext = dbContext;
            this.templateFileExtensionProvider = templateFileExtensionProvider;
            this.timeService = timeService;
        }

        public async Task DeleteAsync(Guid templateId, CancellationToken cancellationToken)
        {
            // SingleOrDefaultAsync returns null when nothing matches and throws if several rows
            // share the identifier. The file bytes are not included, because only the tracked
            // metadata entity is needed to issue the delete.
            var attachment = await dbContext.Attachments.AsQueryable()
                                        .Where(template => template.TemplateId == templateId)
                                        .SingleOrDefaultAsync(cancellationToken);

            if (attachment == null)
            {
                throw new ReportTemplateAttachmentNotFoundException($"The report template with identifier '{templateId}' was not found in the database.");
            }

            this.dbContext.Remove(attachment);
            await dbContext.SaveChangesAsync(cancellationToken);
        }

        public async Task<ReportTemplateFile> DownloadFileAsync(Guid templateId, CancellationToken cancellationToken)
        {
            // Include makes this query load the separate file row, so that TemplateFile.Content
            // below is populated; without it the navigation would not be loaded here.
            var attachment = await dbContext.Attachments.Include(r => r.TemplateFile)
                                        .Where(attachment => attachment.TemplateId == templateId)
                                        .SingleOrDefaultAsync(cancellationToken);

            if (attachment == null)
            {
                throw new ReportTemplateAttachmentNotFoundException($"The report template with identifier '{templateId}' was not found in the database.");
            }
            return new ReportTemplateFile
            {
                TemplateId = attachment.TemplateId,
                FileName = attachment.FileName,
                FileFormat = attachment.FileFormat,
                Content = attachment.TemplateFile.Content
            };
        }

        /// <summary>
        /// Returns metadata only, including the stored ByteCount, so a caller can learn the file
        /// size without reading the file content.
        /// </summary>
        public async Task<ReportTemplateAttachment> GetAsync(Guid templateId, CancellationToken cancellationToken)
        {
            var attachment = await dbContext.Attachments.AsQueryable()
                        .Where(template => template.TemplateId == templateId)
                        .SingleOrDefaultAsync(cancellationToken);

            if (attachment == null)
            {
                throw new ReportTemplateAttachmentNotFoundException($"The report template with identifier '{templateId}' was not found in the database.");
            }

            return new ReportTemplateAttachment
            {
                TemplateId = attachment.TemplateId,
                ByteCount = attachment.ByteCount,
                FileName = attachment.FileName,
                FileFormat = attachment.FileFormat,
            };
        }

        public Task<ReportTemplateReference> SaveAsync(string fileName, byte[] content, CancellationToken cancellationToken)
        {
            // The provider maps the file name to a template format, and a name it does not
            // recognize is rejected before the database is touched.
            if (!templateFileExtensionProvider.TryGetFileFormat(fileName, out var fileFormat))
                throw new ArgumentException($"The template file extension '{fileName}' is not supported.");

            return this.SaveInternalAsync(fileName, content, fileFormat, cancellationToken);
        }

        public async Task<ReportTemplateReference> SaveInternalAsync(string fileName, byte[] content, ReportTemplateFormat fileFormat, CancellationToken cancellationToken)
        {
            // ByteCount comes from the content array: a 2048-byte upload stores 2048. The bytes
            // themselves go into the separate TemplateFile entity.
            var templateDatabase = new ReportTemplateAttachmentDb
            {
                TemplateFile = new ReportTemplateFileAttachmentDb { Content = content },
                ByteCount = content.Length,
                FileName = fileName,
                FileFormat = fileFormat,
                CreationDate = timeService.GetCurrentUtcTimeInSeconds()
            };
            // TemplateId is never set here. EF Core generates a Guid key value when the entity is
            // added, which is why the identifier can be returned after saving.
            await dbContext.AddAsync(templateDatabase, cancellationToken);
            await dbContext.SaveChangesAsync(cancellationToken);
            return new ReportTemplateReference { Id = templateDatabase.TemplateId };
        }


        [ExcludeFromCodeCoverage(Justification = "EF Core in memory provider does not support 'ExecuteDeleteAsync'")]
        public async Task<int> PurgeAsync(DateTime retentionTime, CancellationToken cancellationToken)
        {
            // ExecuteDeleteAsync issues one set-based delete in the database without loading
            // entities or using the change tracker, and returns the number of rows removed. The
            // comparison is strict, so an attachment created exactly at retentionTime is kept.
            return await dbContext.Attachments
                                        .Where(a => a.CreationDate < retentionTime)
                                        .ExecuteDeleteAsync(cancellationToken);
        }
    }
}
