/*
 * Tests the SQL report repository end to end. It covers save and full read-back, supported and
 * default output formats chosen from the template's extension, and expand options. It also covers
 * series positions with missing sources, unregistered data source kinds, list filtering and
 * paging, update, clone and cascading delete. Helpers build one standard request with a fixed
 * parent, a daily period and a non-default value in every field, so read-back checks can compare
 * field by field. Several tests confirm effects with raw SQL counts on em2s tables.
 */
using Lordetro.Em2s.Application.Reporting.User;
using Xunit;

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Tests;

public class ReportRepositoryTests : ReportingDatabase
{
    /// <summary>
    /// One parent id shared by every request this class builds; the list tests filter on it, and
    /// the "elsewhere" report moves off it.
    /// </summary>
    private static readonly Guid Parent = Guid.NewGuid();
    /// <summary>
    /// Read-back compares a loaded period to this instance with Assert.Equal, so the check leans on
    /// ReportPeriod's equality.
    /// </summary>
    private static readonly ReportPeriod Daily = new() { PeriodType = ReportPeriodType.Day, Offset = TimeSpan.FromHours(6) };
    private static readonly CancellationToken None = CancellationToken.None;

    private async Task<Guid> UploadAsync(string fileName, byte[] content) =>
        (await Get<IReportAttachmentRepository>().SaveAsync(fileName, content, None)).Id;

    /// <summary>
    /// A null id leaves the series without a data source. IncludeDataComment is never set, so reads
    /// must give it back as false.
    /// </summary>
    private static ReportTimeSeriesCreationRequest Series(string id, string unit, params ReportTimeSeriesAggregationCreationRequest[] aggregations) => new()
    {
        DataSource = id is null ? null : new MeterDataSource { Id = id, Unit = unit },
        DisplayValueType = ReportTimeSeriesDisplayValueType.Label,
        IncludeDate = true,
        IncludeDataQuality = true,
        IncludeNextData = true,
        Aggregations = aggregations
    };

    /// <summary>
    /// Every field gets a non-default value so the read-back test can catch one that is dropped.
    /// ReportTypeId is upper case, yet the test expects "energy" back.
    /// </summary>
    private static ReportCreationRequest Request(string name, Guid? templateId = null, params ReportTimeSeriesCreationRequest[] series) => new()
    {
        Name = name,
        Description = "description of " + name,
        ParentId = Parent,
        Period = Daily,
        PreviousPeriod = TimeSpan.FromHours(2),
        NextPeriod = TimeSpan.FromMinutes(30),
        ReportTypeId = "ENERGY",
        LanguageCode = "fr",
        IsCompatibleV1 = true,
        Template = templateId is null ? null : new ReportTemplate { TemplateId = templateId.Value, DataInLine = true },
        TimeSeriesCollection = new ReportTimeSeriesCollectionCreationRequest { DataBufferAfter = 3, DataBufferBefore = 4, TimeSeries = [.. series] }
    };

    [Fact]
    public async Task Save_then_get_with_all_gives_every_field_back()
    {
        var templateId = await UploadAsync("template.xlsx", [1, 2, 3]);
        var weekly = new ReportPeriod { PeriodType = ReportPeriodType.Week };
        var request = Request("Energy", templateId,
            Series("meter-1", "kWh", new ReportTimeSeriesAggregationCreationRequest { AggregationMethod = ReportAggregationMethodType.Sum, IncludeDate = true, MaximumGap = "01:30:00", AggregationPeriod = weekly }),
            Series("meter-2", "m3"));

        // The saving user fills both CreatedBy and LastModifiedBy, and the first version number is
        // 1.
        var id = (await Get<IReportRepository>().SaveAsync(request, "alice", None)).Id;
        var report = await Get<IReportRepository>().GetAsync(id, ReportQueryExpandType.All, None);

        Assert.Equal(("Energy", "description of Energy", Parent, Daily), (report.Name, report.Description, report.ParentId, report.Period));
        Assert.Equal((TimeSpan.FromHours(2), TimeSpan.FromMinutes(30), "fr", true, 1), (report.PreviousPeriod, report.NextPeriod, report.LanguageCode, report.IsCompatibleV1, report.VersionNumber));
        Assert.Equal(("alice", "alice", false), (report.CreatedBy, report.LastModifiedBy, report.IsPersonal));
        Assert.Equal("energy", report.ReportType.Id);
        Assert.Equal((3, 4), (report.TimeSeriesCollection.DataBufferAfter, report.TimeSeriesCollection.DataBufferBefore));

        // Positions follow the request order, starting from zero.
        Assert.Equal([0, 1], report.TimeSeriesCollection.TimeSeries.Select(t => t.Position));
        var first = report.TimeSeriesCollection.TimeSeries[0];
        // IsType passes only when the registered kind maps the stored source back to
        // MeterDataSource with its Unit.
        var source = Assert.IsType<MeterDataSource>(first.DataSource);
        Assert.Equal(("meter-1", "kWh"), (source.Id, source.Unit));
        Assert.Equal("m3", Assert.IsType<MeterDataSource>(report.TimeSeriesCollection.TimeSeries[1].DataSource).Unit);
        Assert.Equal((ReportTimeSeriesDisplayValueType.Label, true, true, true, false), (first.DisplayValueType, first.IncludeDate, first.IncludeDataQuality, first.IncludeNextData, first.IncludeDataComment));
        var aggregation = Assert.Single(first.Aggregations);
        Assert.Equal(("01:30:00", weekly, ReportAggregationMethodType.Sum, true), (aggregation.MaximumGap, aggregation.AggregationPeriod, aggregation.AggregationMethod, aggregation.IncludeDate));

        Assert.Equal((templateId, "template.xlsx", 3, ReportTemplateFormat.Excel, true), (report.Template.TemplateId, report.Template.FileName, report.Template.ByteCount, report.Template.FileFormat, report.Template.DataInLine));
        // An xlsx template offers every format but Png; compare the theory below, where no
        // template offers Png as well.
        Assert.Equal([ReportFileFormat.Excel, ReportFileFormat.ExcelOnline, ReportFileFormat.ExcelLegacy, ReportFileFormat.Json, ReportFileFormat.JsonCompressed], report.SupportedFormats);
        Assert.Equal(ReportFileFormat.Excel, report.DefaultGenerationFormat);
        // Once a report takes an attachment as its template, the attachment can no longer be
        // fetched as such, yet DownloadTemplateFileAsync finds the file under the same id.
        await Assert.ThrowsAsync<ReportTemplateAttachmentNotFoundException>(() => Get<IReportAttachmentRepository>().GetAsync(templateId, None));

        var file = await Get<IReportRepository>().DownloadTemplateFileAsync(templateId, None);
        Assert.Equal(("template.xlsx", ReportTemplateFormat.Excel), (file.FileName, file.FileFormat));
        Assert.Equal([1, 2, 3], file.Content);
    }

    /// <summary>
    /// Worked cases: no template gives all six formats with Excel as default; a png template gives
    /// Png plus the two Json formats, with Png as default; an xls template gives the xlsx list with
    /// ExcelLegacy as default.
    /// </summary>
    [Theory]
    [InlineData(null, ReportFileFormat.Excel, new[] { ReportFileFormat.Excel, ReportFileFormat.ExcelOnline, ReportFileFormat.ExcelLegacy, ReportFileFormat.Png, ReportFileFormat.Json, ReportFileFormat.JsonCompressed })]
    [InlineData("chart.png", ReportFileFormat.Png, new[] { ReportFileFormat.Png, ReportFileFormat.Json, ReportFileFormat.JsonCompressed })]
    [InlineData("legacy.xls", ReportFileFormat.ExcelLegacy, new[] { ReportFileFormat.Excel, ReportFileFormat.ExcelOnline, ReportFileFormat.ExcelLegacy, ReportFileFormat.Json, ReportFileFormat.JsonCompressed })]
    public async Task Supported_and_default_formats_follow_the_template_format(string fileName, ReportFileFormat defaultFormat, ReportFileFormat[] supported)
    {
        // A null file name means no upload, so the request carries no template.
        Guid? templateId = fileName is null ? null : await UploadAsync(fileName, [9]);
        var id = (await Get<IReportRepository>().SaveAsync(Request("Formats", templateId), "alice", None)).Id;

        // Formats are computed even when the time series are not loaded.
        var report = await Get<IReportRepository>().GetAsync(id, ReportQueryExpandType.None, None);

        Assert.Equal(supported, report.SupportedFormats);
        Assert.Equal(defaultFormat, report.DefaultGenerationFormat);
    }

    [Fact]
    public async Task Get_with_none_leaves_the_time_series_out_and_unknown_ids_throw()
    {
        var id = (await Get<IReportRepository>().SaveAsync(Request("Light", null, Series("meter-1", "kWh")), "alice", None)).Id;

        var report = await Get<IReportRepository>().GetAsync(id, ReportQueryExpandType.None, None);

        Assert.Equal("Light", report.Name);
        // TimeSeriesCollection is still there; only its TimeSeries list is null, not empty.
        Assert.Null(report.TimeSeriesCollection.TimeSeries);
        await Assert.ThrowsAsync<ReportNotFoundException>(() => Get<IReportRepository>().GetAsync(Guid.NewGuid(), ReportQueryExpandType.All, None));
        // An unknown template id gives ReportTemplateNotFoundException, a separate type from the
        // attachment exception above.
        await Assert.ThrowsAsync<ReportTemplateNotFoundException>(() => Get<IReportRepository>().DownloadTemplateFileAsync(Guid.NewGuid(), None));
    }

    [Fact]
    public async Task Time_series_without_data_source_keep_their_place()
    {
        // Sources are missing at 0 and 2, so positions must count series without a source too.
        var request = Request("Gaps", null, Series(null, null), Series("a", "kWh"), Series(null, null), Series("b", "kWh"));
        var id = (await Get<IReportRepository>().SaveAsync(request, "alice", None)).Id;

        var series = (await Get<IReportRepository>().GetAsync(id, ReportQueryExpandType.All, None)).TimeSeriesCollection.TimeSeries;

        Assert.Equal([0, 1, 2, 3], series.Select(t => t.Position));
        // ?. keeps the comparison from throwing on the series with no source.
        Assert.Equal([null, "a", null, "b"], series.Select(t => t.DataSource?.Id));
    }

    [Fact]
    public async Task A_data_source_of_an_unregistered_kind_reads_back_as_a_plain_data_source()
    {
        var id = (await Get<IReportRepository>().SaveAsync(Request("Legacy", null, Series("a", "kWh")), "alice", None)).Id;
        // Overwrites data_source in every ReportTimeSeriesInstance row with JSON whose
        // dataSourceType no registration names; ScalarAsync is used here just to run the
        // statement.
        await ScalarAsync<int>("UPDATE em2s.\"ReportTimeSeriesInstance\" SET data_source = '{\"dataSourceType\":\"retired\",\"id\":\"old-1\",\"unit\":\"kWh\"}'");

        var source = Assert.Single((await Get<IReportRepository>().GetAsync(id, ReportQueryExpandType.All, None)).TimeSeriesCollection.TimeSeries).DataSource;

        // The unknown kind reads back as a plain ReportDataSource with its id kept, instead of
        // failing the load.
        Assert.Equal((typeof(ReportDataSource), "old-1"), (source.GetType(), source.Id));
    }

    [Fact]
    public async Task List_filters_by_parent_name_type_and_period_type_and_counts_before_paging()
    {
        var repository = Get<IReportRepository>();
        // Three of these four names contain "meters" in some casing; Water does not.
        foreach (var name in new[] { "North meters", "south METERS", "Meters west", "Water" })
        {
            await repository.SaveAsync(Request(name), "alice", None);
        }
        // Matches the name filter too but differs in type and period, so each filter below can
        // pick it out.
        var other = Request("Other type meters");
        other.ReportTypeId = "standard";
        other.Period = new ReportPeriod { PeriodType = ReportPeriodType.Month };
        await repository.SaveAsync(other, "alice", None);
        // Its name matches, but its parent is not the one listed, so no query here returns it.
        var elsewhere = Request("Meters elsewhere");
        elsewhere.ParentId = Guid.NewGuid();
        await repository.SaveAsync(elsewhere, "alice", None);

        // take 0 means the default page size, which the next test pins at 50.
        async Task<ReportsChunk> List(ReportQueryFilter filter, int skip = 0, int take = 0) =>
            await Get<IReportRepository>().ListAsync([Parent], skip, take, ReportQueryRecursionOption.None, ReportQueryExpandType.All, filter, None);

        // Five: the four plain reports and Other type meters; Meters elsewhere sits under another
        // parent.
        Assert.Equal(5, (await List(null)).TotalReportsCount);
        // Name matching is a case-insensitive substring match: four reports match, and
        // TotalReportsCount counts them before paging. The expected page fits an order by name:
        // Meters west, North meters, Other type meters, south METERS. Skipping one and taking two
        // leaves North meters and Other type meters.
        var byName = await List(new ReportQueryFilter { ReportName = "meters" }, skip: 1, take: 2);
        Assert.Equal(4, byName.TotalReportsCount);
        Assert.Equal(["North meters", "Other type meters"], byName.Reports.Select(r => r.Name));
        Assert.Equal(["Other type meters"], (await List(new ReportQueryFilter { ReportTypeId = "standard" })).Reports.Select(r => r.Name));
        // Period types are given by name; Month matches one report and Year none.
        Assert.Equal(["Other type meters"], (await List(new ReportQueryFilter { ReportPeriodTypes = ["Month", "Year"] })).Reports.Select(r => r.Name));
        // Day matches the four reports built with the daily period.
        Assert.Equal(4, (await List(new ReportQueryFilter { ReportPeriodTypes = ["Day"] })).TotalReportsCount);
    }

    [Fact]
    public async Task List_takes_fifty_by_default_and_at_most_256()
    {
        var repository = Get<IReportRepository>();
        for (var index = 0; index < 260; index++)
        {
            await repository.SaveAsync(Request($"Report {index:D3}"), "alice", None);
        }

        var byDefault = await Get<IReportRepository>().ListAsync([Parent], 0, 0, ReportQueryRecursionOption.None, ReportQueryExpandType.None, null, None);
        var capped = await Get<IReportRepository>().ListAsync([Parent], 0, 1000, ReportQueryRecursionOption.None, ReportQueryExpandType.None, null, None);

        // A page of 50, while the total still counts all 260.
        Assert.Equal((50, 260), (byDefault.Reports.Count, byDefault.TotalReportsCount));
        // A take of 1000 is cut to 256.
        Assert.Equal(256, capped.Reports.Count);
    }

    [Fact]
    public async Task Update_replaces_the_report_and_moves_the_next_publication_of_its_subscriptions()
    {
        var firstTemplate = await UploadAsync("first.xlsx", [1]);
        var id = (await Get<IReportRepository>().SaveAsync(Request("Before", firstTemplate, Series("a", "kWh"), Series("b", "kWh")), "alice", None)).Id;
        // Created while the report is daily; its next publication is kept to compare after the
        // update.
        var subscription = await Get<IReportSubscriptionRepository>().CreateAsync(new ReportSubscriptionCreationRequest { ReportId = id, Subscriber = "bob" });
        var category = await Get<IReportTemplateLibraryCategoryRepository>().SaveAsync(new ReportTemplateLibraryCategoryCreationRequest { Name = "Energy" }, None);
        var libraryTemplate = await Get<IReportTemplateLibraryRepository>().SaveAsync(
            new ReportTemplateLibraryCreationRequest { Name = "Library", CategoryId = category.Id, FileName = "library.png", Content = Convert.ToBase64String([7]) }, None);

        var secondTemplate = await UploadAsync("second.png", [2, 2]);
        var update = Request("After", secondTemplate, Series("c", "m3"));
        // A new period with no offset, replacing the daily one with its six hours.
        update.Period = new ReportPeriod { PeriodType = ReportPeriodType.Hour };
        update.TimeSeriesCollection.DataBufferAfter = 10;
        await Get<IReportRepository>().UpdateAsync(id, update, "carol", None);

        var report = await Get<IReportRepository>().GetAsync(id, ReportQueryExpandType.All, None);
        // One update raises the version from 1 to 2 and records carol as the last modifier.
        Assert.Equal(("After", ReportPeriodType.Hour, 10, 2, "carol"), (report.Name, report.Period.PeriodType, report.TimeSeriesCollection.DataBufferAfter, report.VersionNumber, report.LastModifiedBy));
        // Series are replaced wholesale: a and b are gone, and only c remains.
        Assert.Equal(["c"], report.TimeSeriesCollection.TimeSeries.Select(t => t.DataSource.Id));
        Assert.Equal(("second.png", ReportTemplateFormat.Png), (report.Template.FileName, report.Template.FileFormat));
        // Only one ReportTemplate row: the first template's row does not stay beside the second.
        Assert.Equal(1, await CountAsync("ReportTemplate"));
        var moved = Assert.Single(await Get<IReportSubscriptionRepository>().ListAsync(new ReportSubscriptionsQuery { SubscriptionId = subscription.Id }));
        // An exact instant, so the expectation rests on the test clock; it shows the update
        // recomputed the subscription's next publication for the hourly period.
        Assert.Equal(new DateTime(2024, 3, 13, 11, 0, 0, DateTimeKind.Utc), moved.NextPublication);
        Assert.NotEqual(subscription.NextPublication, moved.NextPublication);

        // Switching from an own template to a library template: Template becomes null and
        // TemplateLibrary is filled.
        update.Template = null;
        update.LibraryTemplateId = libraryTemplate.Id;
        await Get<IReportRepository>().UpdateAsync(id, update, "carol", None);
        report = await Get<IReportRepository>().GetAsync(id, ReportQueryExpandType.All, None);
        Assert.Null(report.Template);
        // Version 3 after the second update; the default format follows the library file's png
        // extension.
        Assert.Equal(("Library", "library.png", 3), (report.TemplateLibrary.Name, report.TemplateLibrary.Template.FileName, report.VersionNumber));
        Assert.Equal(ReportFileFormat.Png, report.DefaultGenerationFormat);

        // Clearing the library id drops the library link as well.
        update.LibraryTemplateId = null;
        await Get<IReportRepository>().UpdateAsync(id, update, "carol", None);
        Assert.Null((await Get<IReportRepository>().GetAsync(id, ReportQueryExpandType.All, None)).TemplateLibrary);
        await Assert.ThrowsAsync<ReportNotFoundException>(() => Get<IReportRepository>().UpdateAsync(Guid.NewGuid(), update, "carol", None));
    }

    [Fact]
    public async Task Clone_copies_the_report_its_time_series_and_its_template_file()
    {
        var templateId = await UploadAsync("template.xlsx", [4, 5, 6]);
        // The aggregation leaves AggregationMethod at its default, Average.
        var id = (await Get<IReportRepository>().SaveAsync(Request("Origin", templateId, Series("a", "kWh", new ReportTimeSeriesAggregationCreationRequest { MaximumGap = "00:05:00", AggregationPeriod = Daily })), "alice", None)).Id;

        var cloneId = (await Get<IReportRepository>().CloneAsync(id, "dave", None)).Id;

        var clone = await Get<IReportRepository>().GetAsync(cloneId, ReportQueryExpandType.All, None);
        Assert.NotEqual(id, cloneId);
        // The clone's name gets the "(Dérivé) " prefix, and the cloning user becomes its creator.
        Assert.Equal(("(Dérivé) Origin", "dave"), (clone.Name, clone.CreatedBy));
        var series = Assert.Single(clone.TimeSeriesCollection.TimeSeries);
        Assert.Equal(("a", "00:05:00"), (series.DataSource.Id, Assert.Single(series.Aggregations).MaximumGap));
        // The template file is copied under a new id with the same bytes, not shared.
        Assert.NotEqual(templateId, clone.Template.TemplateId);
        var file = await Get<IReportRepository>().DownloadTemplateFileAsync(clone.Template.TemplateId, None);
        Assert.Equal([4, 5, 6], file.Content);
        // The source report still has its single series, so cloning copied them rather than moving
        // them.
        Assert.Single((await Get<IReportRepository>().GetAsync(id, ReportQueryExpandType.All, None)).TimeSeriesCollection.TimeSeries);
        await Assert.ThrowsAsync<ReportNotFoundException>(() => Get<IReportRepository>().CloneAsync(Guid.NewGuid(), "dave", None));
    }

    [Fact]
    public async Task Delete_removes_the_report_with_its_template_time_series_and_subscriptions()
    {
        var templateId = await UploadAsync("template.xlsx", [1]);
        var id = (await Get<IReportRepository>().SaveAsync(Request("Doomed", templateId, Series("a", "kWh", new ReportTimeSeriesAggregationCreationRequest { MaximumGap = "00:05:00", AggregationPeriod = Daily })), "alice", None)).Id;
        await Get<IReportSubscriptionRepository>().CreateAsync(new ReportSubscriptionCreationRequest { ReportId = id, Subscriber = "bob" });

        await Get<IReportRepository>().DeleteAsync(id, None);

        // Deleting the report leaves all seven tables empty, template file, series, aggregations
        // and subscriptions included.
        foreach (var table in new[] { "ReportInstance", "ReportTemplate", "ReportTemplateFile", "ReportTimeSeriesCollection", "ReportTimeSeriesInstance", "ReportTimeSeriesAggregation", "ReportSubscription" })
        {
            Assert.Equal(0, await CountAsync(table));
        }
        var unknown = Guid.NewGuid();
        var error = await Assert.ThrowsAsync<ReportNotFoundException>(() => Get<IReportRepository>().DeleteAsync(unknown, None));
        Assert.Equal($"Item with id {unknown} not found in DB", error.Message);
    }
}
