/*
 * Reads, appends and prunes report execution log rows in the ReportLog table through
 * ReportDbContext. Reads return one report's rows newest first, mapped to ReportLog with the
 * stored parameter JSON parsed back. Writes add one row and save it at once. Pruning deletes rows
 * by start time in a single SQL statement, with the cutoff taken from ReportLogOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lordetro.Em2s.Application.Reporting.Repository.Sql;

namespace Lordetro.Em2s.Application.Reporting.User;

internal class ReportLogRepository : IReportLogRepository
{
    private readonly int executionLogDaysKept;
    private readonly ILogger<ReportLogRepository> logger;

    private readonly ReportDbContext dbContext;

    public ReportLogRepository(
        ReportDbContext dbContext,
        IOptions<ReportLogOptions> logOptions,
        ILogger<ReportLogRepository> logger)
    {
        this.dbContext = dbContext;
        // Number of whole days, counted back from today's UTC midnight, that log rows are kept; it
        // is read once per repository instance.
        executionLogDaysKept = logOptions.Value.ExecutionLogDaysKept;
        this.logger = logger;
    }

    public async Task<ICollection<ReportLog>> GetLogsAsync(Guid reportId, CancellationToken cancellationToken)
    {
        // The filter and sort run in the database; the list is then mapped in memory.
        var dbLogs = await dbContext.ReportLogs.AsQueryable()
            .Where(elt => elt.ReportId == reportId)
            .OrderByDescending(elt => elt.TimeStart)
            .ToListAsync(cancellationToken);

        var result = new List<ReportLog>();

        foreach (var dbLog in dbLogs)
        {
            if (dbLog is not null)
            {
                result.Add(
                    new ReportLog
                    {
                        ReportId = reportId,
                        TimeStart = dbLog.TimeStart,
                        TimeEnd = dbLog.TimeEnd,
                        Format = dbLog.Format,
                        Status = dbLog.Status,
                        TimeProcessing = dbLog.TimeProcessing,
                        TimeRendering = dbLog.TimeRendering,
                        ByteCount = dbLog.ByteCount,
                        Parameters = dbLog.JsonParameters?.ToReportLogParameters(),
                        RowCount = dbLog.RowCount,
                        TimeDataRetrieval = dbLog.TimeDataRetrieval
                    }
                );
            }
        }

        return result;
    }

    public async Task AddLogsAsync(ReportLogCreationRequest request, CancellationToken cancellationToken)
    {
        var dbLog = new ReportLogDb
        {
            ReportId = request.ReportId,
            TimeStart = request.TimeStart,
            TimeEnd = request.TimeEnd,
            TimeDataRetrieval = request.TimeDataRetrieval,
            TimeProcessing = request.TimeProcessing,
            TimeRendering = request.TimeRendering,
            ByteCount = request.ByteCount,
            Status = request.Status,
            Format = request.Format,
            JsonParameters = request.Parameters?.ToJson(),
            RowCount = request.RowCount
        };

        await dbContext.AddAsync(dbLog, cancellationToken);
        await dbContext.SaveChangesAsync(cancellationToken);
    }

    public Task RemoveOldLogEntries(CancellationToken cancellationToken)
    {
        // Table, schema and column names come from the EF model, so the raw SQL follows the entity
        // mapping, here em2s.ReportLog.
        var entityType = dbContext.Model.FindEntityType(typeof(ReportLogDb));
        var tableName = entityType.GetTableName();
        var schema = entityType.GetSchema();

        // Example: with 30 days kept, the cutoff is UTC midnight thirty days before today, and
        // every row whose TimeStart is at or before that instant is deleted.
        var deletionDate = DateTime.UtcNow.Date.AddDays(-executionLogDaysKept);
        logger.LogInformation("Remove report log entries older than {Date}.", deletionDate);

        // The doubled braces leave a literal {0}, which ExecuteSqlRawAsync sends as a database
        // parameter holding the cutoff date.
        var query = $@"DELETE FROM ""{schema}"".""{tableName}"" WHERE ""{entityType.FindProperty(nameof(ReportLogDb.TimeStart)).GetColumnName()}"" <= {{0}}";

        // Runs directly against the database without loading or tracking entities.
        return dbContext.Database.ExecuteSqlRawAsync(query, new object[] { deletionDate }, cancellationToken);
    }
}
