/*
 * Gives every instance of a test class its own PostgreSQL database. InitializeAsync creates the
 * database over an admin connection read from an environment variable and applies the migrations.
 * It then puts fixed fakes for time, identity, report types and file extensions into a
 * ServiceCollection, and ConfigureReportingDatabaseInfrastructure adds the EF Core context and the
 * repositories. Tests resolve repositories through Get and read rows directly through the raw SQL
 * helpers. DisposeAsync frees the provider and the pooled connections before it drops the
 * database, and the fakes below supply the fixed clock, Paris time zone and formats that the tests
 * assert against.
 */
using Lordetro.Em2s.Application.Reporting;
using Lordetro.Em2s.Application.Reporting.User;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Runtime;
using Xunit;

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Tests;

/// <summary>
/// Each test gets a fresh database, its schema made by the migrations through ReportDbContextFactory,
/// and the repositories resolved from a ServiceCollection filled as a host does.
/// </summary>
public abstract class ReportingDatabase : IAsyncLifetime
{
    /// <summary>
    /// One shared singleton instance, so when a test moves UtcNow, every repository resolved after
    /// that sees the new clock.
    /// </summary>
    protected readonly FakeTimeService TimeService = new();
    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so the name fits inside the double
    /// quotes of the CREATE and DROP statements as it is.
    /// </summary>
    protected readonly string DatabaseName = "reporting_test_" + Guid.NewGuid().ToString("N");
    private ServiceProvider provider;

    protected string ConnectionString { get; private set; }

    /// <summary>
    /// Used only for CREATE and DROP DATABASE, and read again on each use; when the variable is
    /// unset this throws in InitializeAsync, before any database has been created.
    /// </summary>
    private static string AdminConnectionString =>
        Environment.GetEnvironmentVariable(ReportDbContextFactory.ConnectionStringVariable)
        ?? throw new InvalidOperationException($"Set {ReportDbContextFactory.ConnectionStringVariable} to a PostgreSQL connection string (see README).");

    public async Task InitializeAsync()
    {
        // This has to go through the admin connection because the test database does not exist
        // yet.
        await ExecuteAdminAsync($"CREATE DATABASE \"{DatabaseName}\"");
        // Keeps the host, credentials and options of the admin string and only swaps in the new
        // database name.
        ConnectionString = new NpgsqlConnectionStringBuilder(AdminConnectionString) { Database = DatabaseName }.ConnectionString;

        await using (var context = CreateMigrationContext())
        {
            // The schema must exist before any repository is resolved, and running the migrations
            // here tests them on every run.
            await context.Database.MigrateAsync();
        }

        var services = new ServiceCollection();
        services.AddSingleton<ITimeService>(TimeService);
        services.AddSingleton<IIdentityService>(new FakeIdentityService());
        services.AddSingleton<IReportTypeService>(new FakeReportTypeService());
        services.AddSingleton<IReportTemplateFileExtensionProvider>(new FakeExtensionProvider());
        // Registers a single data source named "meter", backed by MeterDataSource.
        services.AddSingleton(new Em2sDataSourceRegistration { Name = "meter", DataSourceType = typeof(MeterDataSource) });
        services.Configure<ReportLogOptions>(options => options.ExecutionLogDaysKept = 30);
        services.AddLogging();
        // Runs the registration that a host uses, with the context builder pointed at this test's
        // database and using snake_case names, which is why the raw SQL in the tests uses columns
        // such as creation_date.
        new InfrastructureInitializationContext
        {
            Services = services,
            ContextBuilderAction = options => options.UseNpgsql(ConnectionString).UseSnakeCaseNamingConvention()
        }.ConfigureReportingDatabaseInfrastructure();
        provider = services.BuildServiceProvider();
    }

    public async Task DisposeAsync()
    {
        // Disposing the provider first hands the scoped contexts' connections back to the pool.
        await provider.DisposeAsync();
        // Idle pooled connections would keep the database in use; clearing them lets the drop go
        // ahead, and FORCE ends any connections still open.
        NpgsqlConnection.ClearAllPools();
        await ExecuteAdminAsync($"DROP DATABASE IF EXISTS \"{DatabaseName}\" WITH (FORCE)");
    }

    /// <summary>A context made by the design-time factory, pointed at this test's database.</summary>
    internal ReportDbContext CreateMigrationContext()
    {
        // The args are empty, and the factory's own connection string is replaced on the next
        // step, so the context works on this test's database.
        var context = new ReportDbContextFactory().CreateDbContext([]);
        context.Database.SetConnectionString(ConnectionString);
        return context;
    }

    /// <summary>Resolves a service in a new scope, so that each call reads the database anew.</summary>
    protected T Get<T>() => provider.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// The table name goes into a quoted identifier in the em2s schema, so it must match the exact
    /// casing, for example "ReportAttachmentFile"; count(*) comes back as a long.
    /// </summary>
    protected Task<long> CountAsync(string table) => ScalarAsync<long>($"SELECT count(*) FROM em2s.\"{table}\"");

    protected async Task<T> ScalarAsync<T>(string sql)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        var value = await command.ExecuteScalarAsync();
        // A NULL result, or no result at all as with an UPDATE, gives default(T) instead of
        // throwing.
        return value is T typed ? typed : default;
    }

    private static async Task ExecuteAdminAsync(string sql)
    {
        await using var connection = new NpgsqlConnection(AdminConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        await command.ExecuteNonQueryAsync();
    }
}

public class MeterDataSource : ReportDataSource
{
    public string Unit { get; set; }
}

public class FakeTimeService : ITimeService
{
    /// <summary>
    /// A fixed instant with 250 ms, so the truncation to seconds below can be seen; on this date
    /// Paris is on UTC+1, which makes the local time 11:30:15.
    /// </summary>
    public DateTime UtcNow { get; set; } = new(2024, 3, 13, 10, 30, 15, 250, DateTimeKind.Utc);

    public TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris");

    public DateTime GetCurrentUtcTime() => UtcNow;

    /// <summary>
    /// Drops the ticks below one second: 10:30:15.250 becomes 10:30:15.000.
    /// </summary>
    public DateTime GetCurrentUtcTimeInSeconds() => UtcNow.AddTicks(-(UtcNow.Ticks % TimeSpan.TicksPerSecond));
}

public class FakeIdentityService : IIdentityService
{
    public string CurrentUserId => "user-1";
}

public class FakeReportType(string id) : IReportType
{
    public string Id { get; } = id;
}

public class FakeReportTypeService : IReportTypeService
{
    /// <summary>
    /// Two report types, with the ids "standard" and "energy".
    /// </summary>
    public IEnumerable<IReportType> GetReportTypes() => [new FakeReportType("standard"), new FakeReportType("energy")];
}

public class FakeExtensionProvider : IReportTemplateFileExtensionProvider
{
    private static readonly Dictionary<string, ReportTemplateFormat> Formats = new(StringComparer.OrdinalIgnoreCase)
    {
        [".xlsx"] = ReportTemplateFormat.Excel, [".xls"] = ReportTemplateFormat.ExcelLegacy, [".png"] = ReportTemplateFormat.Png
    };

    /// <summary>
    /// Path.GetExtension keeps the dot and the lookup ignores case, so "chart.PNG" maps to Png,
    /// while "notes.txt" or a name with no extension returns false.
    /// </summary>
    public bool TryGetFileFormat(string fileName, out ReportTemplateFormat fileFormat) => Formats.TryGetValue(Path.GetExtension(fileName), out fileFormat);
}
