/*
 * Checks the migrated schema against fixed expectations: the list of em2s tables, chosen columns,
 * that the EF model has no changes left out of the migrations, and that migrating back to the
 * start removes the tables. Queries go straight to information_schema through QueryAsync, which
 * returns the first column of each row as a string.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql;
using Xunit;

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Tests;

public class SchemaTests : ReportingDatabase
{
    /// <summary>
    /// Sorted alphabetically to match the ORDER BY table_name in the query it is compared with, so
    /// any added or renamed table makes the test fail.
    /// </summary>
    private static readonly string[] Tables =
    [
        "DynamicReport", "DynamicReportTemplate", "ReportAttachment", "ReportAttachmentFile", "ReportInstance",
        "ReportLog", "ReportSubscription", "ReportTemplate", "ReportTemplateFile", "ReportTemplateLibrary",
        "ReportTemplateLibraryCategory", "ReportTemplateLibraryFile", "ReportTimeSeriesAggregation",
        "ReportTimeSeriesCollection", "ReportTimeSeriesInstance"
    ];

    [Fact]
    public async Task Migrations_create_the_described_schema_and_migrating_to_zero_drops_it()
    {
        Assert.Equal(Tables, await QueryAsync("SELECT table_name FROM information_schema.tables WHERE table_schema = 'em2s' ORDER BY table_name"));
        Assert.Contains("creation_date", await ColumnsAsync("ReportAttachment"));
        Assert.Equal(
            ["byte_count", "format", "json_parameters", "report_id", "row_count", "status", "time_data_retrieval", "time_end", "time_processing", "time_rendering", "time_start"],
            await ColumnsAsync("ReportLog"));

        await using var context = CreateMigrationContext();
        // False when the current model matches the latest migration snapshot; a model change made
        // without a migration makes it true.
        Assert.False(context.Database.HasPendingModelChanges());

        // Migration.InitialDatabase is EF Core's target for the state before the first migration,
        // so every Down method runs.
        await context.GetService<IMigrator>().MigrateAsync(Migration.InitialDatabase);
        // The history table is left out, so only tables made by the migrations have to be gone.
        Assert.Empty(await QueryAsync("SELECT table_name FROM information_schema.tables WHERE table_schema = 'em2s' AND table_name <> '__EFMigrationsHistory'"));
    }

    /// <summary>
    /// Sorted by name, so the expected ReportLog columns can be compared as an exact list.
    /// </summary>
    private Task<List<string>> ColumnsAsync(string table) =>
        QueryAsync($"SELECT column_name FROM information_schema.columns WHERE table_schema = 'em2s' AND table_name = '{table}' ORDER BY column_name");

    private async Task<List<string>> QueryAsync(string sql)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        await using var reader = await command.ExecuteReaderAsync();
        var result = new List<string>();
        while (await reader.ReadAsync())
        {
            result.Add(reader.GetString(0));
        }
        return result;
    }
}
