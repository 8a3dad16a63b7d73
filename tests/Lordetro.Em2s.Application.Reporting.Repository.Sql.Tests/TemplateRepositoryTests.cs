/*
 * Tests the attachment, library category and library template repositories against a real
 * database: save, read, download, list, delete, purge by age, and the not-found and still-used
 * exceptions each one raises. Attachments hold uploaded files, and library templates are files
 * filed under a category, made from uploaded content or copied from an attachment. Formats come
 * from FakeExtensionProvider, so only .xlsx, .xls and .png are accepted. Every call resolves its
 * repository through Get, so each step reads the database in a new scope.
 */
using Lordetro.Em2s.Application.Reporting.User;
using Xunit;

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Tests;

public class TemplateRepositoryTests : ReportingDatabase
{
    private static readonly CancellationToken None = CancellationToken.None;

    private async Task<Guid> CategoryAsync(string name) =>
        (await Get<IReportTemplateLibraryCategoryRepository>().SaveAsync(new ReportTemplateLibraryCategoryCreationRequest { Name = name, Description = name + " templates" }, None)).Id;

    /// <summary>
    /// The content is the Base64 of three bytes, so a saved template reports ByteCount 3 and its
    /// file returns 5, 6, 7; the default ".xls" name maps to ExcelLegacy.
    /// </summary>
    private static ReportTemplateLibraryCreationRequest LibraryRequest(Guid categoryId, string fileName = "library.xls") => new()
    {
        Name = "Monthly",
        Description = "Monthly sheet",
        CategoryId = categoryId,
        FileName = fileName,
        Content = Convert.ToBase64String([5, 6, 7]),
        DataInLine = true
    };

    [Fact]
    public async Task Attachments_are_saved_read_downloaded_and_deleted()
    {
        // A 4-byte PNG: FileFormat comes from the extension and ByteCount from the array length.
        var id = (await Get<IReportAttachmentRepository>().SaveAsync("chart.png", [1, 2, 3, 4], None)).Id;

        var attachment = await Get<IReportAttachmentRepository>().GetAsync(id, None);
        Assert.Equal(("chart.png", 4, ReportTemplateFormat.Png), (attachment.FileName, attachment.ByteCount, attachment.FileFormat));
        var file = await Get<IReportAttachmentRepository>().DownloadFileAsync(id, None);
        Assert.Equal(("chart.png", ReportTemplateFormat.Png), (file.FileName, file.FileFormat));
        Assert.Equal([1, 2, 3, 4], file.Content);
        // The creation date is stored to the second, so it equals the truncated clock, 10:30:15,
        // and not 10:30:15.250.
        Assert.Equal(TimeService.GetCurrentUtcTimeInSeconds(), await ScalarAsync<DateTime>("SELECT creation_date FROM em2s.\"ReportAttachment\""));

        await Get<IReportAttachmentRepository>().DeleteAsync(id, None);

        // Deleting the attachment also removes its file row.
        Assert.Equal(0, await CountAsync("ReportAttachmentFile"));
        await Assert.ThrowsAsync<ReportTemplateAttachmentNotFoundException>(() => Get<IReportAttachmentRepository>().GetAsync(id, None));
        await Assert.ThrowsAsync<ReportTemplateAttachmentNotFoundException>(() => Get<IReportAttachmentRepository>().DownloadFileAsync(id, None));
        await Assert.ThrowsAsync<ReportTemplateAttachmentNotFoundException>(() => Get<IReportAttachmentRepository>().DeleteAsync(id, None));
        // The extension provider does not know ".txt", so the save is refused with
        // ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => Get<IReportAttachmentRepository>().SaveAsync("notes.txt", [1], None));
    }

    [Fact]
    public async Task Purge_removes_only_the_attachments_created_before_the_retention_time()
    {
        await Get<IReportAttachmentRepository>().SaveAsync("old.xlsx", [1], None);
        await Get<IReportAttachmentRepository>().SaveAsync("older.xlsx", [1], None);
        // Moves the shared clock two days ahead, so the third attachment gets a later timestamp
        // than the first two.
        TimeService.UtcNow = TimeService.UtcNow.AddDays(2);
        var recent = (await Get<IReportAttachmentRepository>().SaveAsync("recent.xlsx", [1], None)).Id;

        // The cutoff falls one day after the first two saves and one day before the third, so only
        // the first two are older than it.
        var removed = await Get<IReportAttachmentRepository>().PurgeAsync(TimeService.UtcNow.AddDays(-1), None);

        Assert.Equal(2, removed);
        Assert.Equal("recent.xlsx", (await Get<IReportAttachmentRepository>().GetAsync(recent, None)).FileName);
        // The purged attachments' file rows are gone too, leaving one.
        Assert.Equal(1, await CountAsync("ReportAttachmentFile"));
    }

    [Fact]
    public async Task Categories_are_saved_read_listed_and_deleted_unless_used()
    {
        var energy = await CategoryAsync("Energy");
        var water = await CategoryAsync("Water");
        // Water gets a library template, so deleting it later meets the still-used rule; Energy
        // stays unused.
        await Get<IReportTemplateLibraryRepository>().SaveAsync(LibraryRequest(water), None);

        var category = await Get<IReportTemplateLibraryCategoryRepository>().GetAsync(energy, None);
        Assert.Equal(("Energy", "Energy templates"), (category.Name, category.Description));
        // The names are sorted here, so the check does not depend on the order GetAllAsync
        // returns.
        Assert.Equal(["Energy", "Water"], (await Get<IReportTemplateLibraryCategoryRepository>().GetAllAsync(None)).Select(c => c.Name).Order());

        await Get<IReportTemplateLibraryCategoryRepository>().DeleteAsync(energy, None);
        // Water still has a library template, so its delete throws and the category stays.
        await Assert.ThrowsAsync<ReportTemplateCategoryStillUsedException>(() => Get<IReportTemplateLibraryCategoryRepository>().DeleteAsync(water, None));

        Assert.Equal([water], (await Get<IReportTemplateLibraryCategoryRepository>().GetAllAsync(None)).Select(c => c.CategoryId));
        await Assert.ThrowsAsync<ReportTemplateCategoryNotFoundException>(() => Get<IReportTemplateLibraryCategoryRepository>().GetAsync(energy, None));
        await Assert.ThrowsAsync<ReportTemplateCategoryNotFoundException>(() => Get<IReportTemplateLibraryCategoryRepository>().DeleteAsync(energy, None));
    }

    [Fact]
    public async Task Library_templates_are_saved_read_downloaded_and_deleted()
    {
        var category = await CategoryAsync("Energy");
        var id = (await Get<IReportTemplateLibraryRepository>().SaveAsync(LibraryRequest(category), None)).Id;

        var template = await Get<IReportTemplateLibraryRepository>().GetAsync(id, None);
        // Reading a template also loads its category, whose name is checked.
        Assert.Equal(("Monthly", "Monthly sheet", "Energy"), (template.Name, template.Description, template.Category.Name));
        // The stored file as read back: three decoded bytes and ExcelLegacy for ".xls".
        Assert.Equal(("library.xls", 3, ReportTemplateFormat.ExcelLegacy, true), (template.Template.FileName, template.Template.ByteCount, template.Template.FileFormat, template.Template.DataInLine));
        var listed = Assert.Single(await Get<IReportTemplateLibraryRepository>().GetAllAsync(None));
        Assert.Equal((id, category, "library.xls"), (listed.TemplateId, listed.Category.CategoryId, listed.Template.FileName));
        Assert.Equal([5, 6, 7], (await Get<IReportTemplateLibraryRepository>().GetFileAsync(id, None)).Content);

        await Get<IReportTemplateLibraryRepository>().DeleteAsync(id, None);

        Assert.Empty(await Get<IReportTemplateLibraryRepository>().GetAllAsync(None));
        await Assert.ThrowsAsync<ReportTemplateNotFoundException>(() => Get<IReportTemplateLibraryRepository>().GetAsync(id, None));
        await Assert.ThrowsAsync<ReportTemplateNotFoundException>(() => Get<IReportTemplateLibraryRepository>().GetFileAsync(id, None));
        // Deleting an id that was already removed throws not-found, while the subscription delete
        // returns false.
        await Assert.ThrowsAsync<ReportTemplateNotFoundException>(() => Get<IReportTemplateLibraryRepository>().DeleteAsync(id, None));
    }

    [Fact]
    public async Task Library_save_needs_a_known_extension_and_an_existing_category()
    {
        var category = await CategoryAsync("Energy");

        // An unknown extension gives ArgumentException and an unknown category id gives
        // ReportTemplateCategoryNotFoundException; the empty list after these shows that neither
        // left a template behind.
        await Assert.ThrowsAsync<ArgumentException>(() => Get<IReportTemplateLibraryRepository>().SaveAsync(LibraryRequest(category, "notes.txt"), None));
        await Assert.ThrowsAsync<ReportTemplateCategoryNotFoundException>(() => Get<IReportTemplateLibraryRepository>().SaveAsync(LibraryRequest(Guid.NewGuid()), None));
        Assert.Empty(await Get<IReportTemplateLibraryRepository>().GetAllAsync(None));
    }

    [Fact]
    public async Task A_report_template_copied_into_the_library_cannot_be_deleted_while_a_report_uses_it()
    {
        var category = await CategoryAsync("Energy");
        var attachment = (await Get<IReportAttachmentRepository>().SaveAsync("report.xlsx", [8, 9], None)).Id;
        // The report names the uploaded attachment as its own template.
        var report = new ReportCreationRequest
        {
            Name = "Report",
            ParentId = Guid.NewGuid(),
            Period = new ReportPeriod { PeriodType = ReportPeriodType.Day },
            LanguageCode = "en",
            Template = new ReportTemplate { TemplateId = attachment },
            TimeSeriesCollection = new ReportTimeSeriesCollectionCreationRequest { TimeSeries = [] }
        };
        await Get<IReportRepository>().SaveAsync(report, "alice", None);

        // Copies the attachment into the library under the category; the copy keeps the
        // attachment's file name, format and bytes, as the checks below show.
        var copy = (await Get<IReportTemplateLibraryRepository>().SaveFromTemplateAsync(attachment, new ReportTemplateLibraryCreationFromTemplateRequest { Name = "Copy", CategoryId = category }, None)).Id;

        var file = await Get<IReportTemplateLibraryRepository>().GetFileAsync(copy, None);
        Assert.Equal(("report.xlsx", ReportTemplateFormat.Excel), (file.FileName, file.FileFormat));
        Assert.Equal([8, 9], file.Content);
        // Copying from an id that is not a stored attachment throws not-found.
        await Assert.ThrowsAsync<ReportTemplateNotFoundException>(() => Get<IReportTemplateLibraryRepository>().SaveFromTemplateAsync(Guid.NewGuid(), new ReportTemplateLibraryCreationFromTemplateRequest { Name = "None", CategoryId = category }, None));

        // Saves the report request again, now naming the library copy instead of the attachment,
        // so a report refers to the copy.
        report.Template = null;
        report.LibraryTemplateId = copy;
        await Get<IReportRepository>().SaveAsync(report, "alice", None);
        // Deleting a library template that a report refers to is refused, and the template can
        // still be read afterwards.
        await Assert.ThrowsAsync<ReportTemplateStillUsedException>(() => Get<IReportTemplateLibraryRepository>().DeleteAsync(copy, None));
        Assert.Equal("Copy", (await Get<IReportTemplateLibraryRepository>().GetAsync(copy, None)).Name);
    }
}
