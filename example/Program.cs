// A host that wires the reporting repositories and uses them, on the schema made by `dotnet ef database update`.
using Lordetro.Em2s.Application.Reporting;
using Lordetro.Em2s.Application.Reporting.User;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Runtime;

// The host throws before any registration when this variable is missing;
// BasePostgresDbContextFactory reads the same variable name for dotnet ef.
var connectionString = Environment.GetEnvironmentVariable("REPORTING_DB_CONNECTION_STRING")
    ?? throw new InvalidOperationException("Set REPORTING_DB_CONNECTION_STRING (see README).");

// The services the library asks of its caller.
var services = new ServiceCollection();
services.AddSingleton<ITimeService, ClockTimeService>();
services.AddSingleton<IIdentityService, ConsoleIdentityService>();
services.AddSingleton<IReportTypeService, ReportTypeService>();
services.AddSingleton<IReportTemplateFileExtensionProvider, ExtensionProvider>();
// Maps the stored kind name "meter" to MeterDataSource. The tests show that a stored kind which no
// registration names reads back as a plain ReportDataSource, which the cast to MeterDataSource
// below would reject.
services.AddSingleton(new Em2sDataSourceRegistration { Name = "meter", DataSourceType = typeof(MeterDataSource) });
// Sets the log retention option to 90 days; this host never calls log cleanup itself.
services.Configure<ReportLogOptions>(options => options.ExecutionLogDaysKept = 90);
services.AddLogging();

// This must run before BuildServiceProvider, because registrations added to the collection after
// the provider is built are not seen by it.
new InfrastructureInitializationContext
{
    Services = services,
    ContextBuilderAction = options => options.UseNpgsql(connectionString).UseSnakeCaseNamingConvention()
}.ConfigureReportingDatabaseInfrastructure();

// await using disposes the provider, and with it the services it created, when the program ends.
await using var provider = services.BuildServiceProvider();
// Each lookup gets its own scope, so that each call reads the database anew; the scopes are disposed at the end.
var scopes = new List<IServiceScope>();
// Scopes stay open until the end because each returned service belongs to its scope; disposing the
// scope early could dispose the service while it is still in use.
T Get<T>()
{
    var scope = provider.CreateScope();
    scopes.Add(scope);
    return scope.ServiceProvider.GetRequiredService<T>();
}
var none = CancellationToken.None;

// Template library: one category (kept from a previous run) and one template.
var categories = Get<IReportTemplateLibraryCategoryRepository>();
// Looks the category up by exact, case-sensitive name. On a first run FirstOrDefault gives null,
// ?. turns that into a null id, and ?? saves the category instead. Later runs reuse it, but each
// run still saves a new library template.
var categoryId = (await categories.GetAllAsync(none)).FirstOrDefault(c => c.Name == "Examples")?.CategoryId
    ?? (await categories.SaveAsync(new ReportTemplateLibraryCategoryCreationRequest { Name = "Examples", Description = "Example templates" }, none)).Id;
// ".png" is the extension ExtensionProvider maps to Png. Content is passed as base64 text, unlike
// the attachment below, which takes raw bytes.
var libraryTemplate = await Get<IReportTemplateLibraryRepository>().SaveAsync(new ReportTemplateLibraryCreationRequest
{
    Name = "Monthly overview", CategoryId = categoryId, FileName = "overview.png", Content = Convert.ToBase64String([137, 80, 78, 71])
}, none);
Console.WriteLine($"Library template {libraryTemplate.Id} in category {categoryId}");

// An uploaded attachment becomes the report's template.
var attachment = await Get<IReportAttachmentRepository>().SaveAsync("energy.xlsx", [80, 75, 3, 4], none);

var weekly = new ReportPeriod { PeriodType = ReportPeriodType.Week, Offset = TimeSpan.FromHours(7) };
// The creating user is passed in explicitly and matches ConsoleIdentityService; "energy" is one of
// the ids ReportTypeService lists.
var reportId = (await Get<IReportRepository>().SaveAsync(new ReportCreationRequest
{
    Name = "Energy consumption",
    ParentId = Guid.Parse("7f6d1c3e-0000-4000-8000-000000000001"),
    Period = weekly,
    ReportTypeId = "energy",
    LanguageCode = "en",
    Template = new ReportTemplate { TemplateId = attachment.Id, DataInLine = true },
    TimeSeriesCollection = new ReportTimeSeriesCollectionCreationRequest
    {
        DataBufferBefore = 1,
        TimeSeries =
        [
            new ReportTimeSeriesCreationRequest
            {
                // Unit is a property of the subtype, so it survives the round trip only through
                // the "meter" registration.
                DataSource = new MeterDataSource { Id = "meter-17", Unit = "kWh" },
                IncludeDate = true,
                Aggregations = [new ReportTimeSeriesAggregationCreationRequest { AggregationMethod = ReportAggregationMethodType.Sum, MaximumGap = "01:00:00", AggregationPeriod = new ReportPeriod { PeriodType = ReportPeriodType.Day } }]
            },
            new ReportTimeSeriesCreationRequest { DataSource = new MeterDataSource { Id = "meter-18", Unit = "m3" }, Aggregations = [] }
        ]
    }
}, "example-user", none)).Id;

var subscription = await Get<IReportSubscriptionRepository>().CreateAsync(new ReportSubscriptionCreationRequest
{
    ReportId = reportId, Subscriber = "ops@example.org", FileFormat = ReportFileFormat.Excel, PublishingChannel = new ReportPublishingChannelBase { TypeName = "email" }
});

var now = DateTime.UtcNow;
// The period parameters cover the seven days up to today's UTC midnight; DateTime.Date keeps the
// Kind, which here is Utc.
await Get<IReportLogRepository>().AddLogsAsync(new ReportLogCreationRequest
{
    ReportId = reportId, TimeStart = now, TimeEnd = now.AddSeconds(2), Format = "Excel", Status = ReportRenderingStatus.Succeeded,
    ByteCount = 4, RowCount = 24, Parameters = new ReportLogParameters { PeriodStart = now.Date.AddDays(-7), PeriodEnd = now.Date }
}, none);

// What comes back.
var report = await Get<IReportRepository>().GetAsync(reportId, ReportQueryExpandType.All, none);
// For "energy.xlsx", ExtensionProvider yields Excel. Template is read without a null check because
// this report was saved with one.
Console.WriteLine($"Report {report.Id} '{report.Name}' of type {report.ReportType?.Id}, template {report.Template.FileName} ({report.Template.FileFormat})");
Console.WriteLine($"  supported formats: {string.Join(", ", report.SupportedFormats)}");
foreach (var series in report.TimeSeriesCollection.TimeSeries)
{
    var source = (MeterDataSource)series.DataSource;
    // Position is the zero-based order of the request list, so 0 for meter-17 and 1 for meter-18.
    Console.WriteLine($"  time series {series.Position}: {source.Id} in {source.Unit}, {series.Aggregations.Length} aggregation(s)");
}
Console.WriteLine($"Subscription {subscription.Id}: next publication {subscription.NextPublication:u}");
foreach (var log in await Get<IReportLogRepository>().GetLogsAsync(reportId, none))
{
    Console.WriteLine($"Log {log.TimeStart:u}: {log.Status}, {log.RowCount} rows, period {log.Parameters.PeriodStart:d} to {log.Parameters.PeriodEnd:d}");
}
// Disposes every scope made by Get; no service obtained through Get may be used after this.
scopes.ForEach(scope => scope.Dispose());

public class MeterDataSource : ReportDataSource
{
    public string Unit { get; set; }
}

public class ClockTimeService : ITimeService
{
    public TimeZoneInfo TimeZone { get; } = TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris");
    public DateTime GetCurrentUtcTime() => DateTime.UtcNow;
    /// <summary>
    /// Truncates to whole seconds with Utc kind: 12:00:05.730 becomes 12:00:05, because
    /// ToUnixTimeSeconds drops the fraction and UnixEpoch has Utc kind.
    /// </summary>
    public DateTime GetCurrentUtcTimeInSeconds() => DateTime.UnixEpoch.AddSeconds(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
}

public class ConsoleIdentityService : IIdentityService
{
    public string CurrentUserId => "example-user";
}

public record ReportType(string Id) : IReportType;

public class ReportTypeService : IReportTypeService
{
    public IEnumerable<IReportType> GetReportTypes() => [new ReportType("standard"), new ReportType("energy")];
}

public class ExtensionProvider : IReportTemplateFileExtensionProvider
{
    private static readonly Dictionary<string, ReportTemplateFormat> Formats = new(StringComparer.OrdinalIgnoreCase)
    {
        [".xlsx"] = ReportTemplateFormat.Excel, [".xls"] = ReportTemplateFormat.ExcelLegacy, [".png"] = ReportTemplateFormat.Png
    };

    /// <summary>
    /// Path.GetExtension keeps the dot, so "energy.xlsx" gives ".xlsx" and Excel. An unknown
    /// extension gives false and the default format; a null name makes TryGetValue throw.
    /// </summary>
    public bool TryGetFileFormat(string fileName, out ReportTemplateFormat fileFormat) => Formats.TryGetValue(Path.GetExtension(fileName), out fileFormat);
}
