/*
 * Tests the report log repository. Logs are read back per report, newest first, with all fields
 * and optional parameters intact. Cleanup deletes entries that start on or before a day limit, and
 * a cancelled token stops cleanup with nothing removed.
 */
using Lordetro.Em2s.Application.Reporting.User;
using Xunit;

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Tests;

public class ReportLogRepositoryTests : ReportingDatabase
{
    private static readonly CancellationToken None = CancellationToken.None;

    /// <summary>
    /// Fixed non-default values let the read-back compare every field; TimeEnd is always five
    /// seconds after the start.
    /// </summary>
    private static ReportLogCreationRequest Log(Guid reportId, DateTime timeStart, ReportLogParameters parameters = null) => new()
    {
        ReportId = reportId,
        TimeStart = timeStart,
        TimeEnd = timeStart.AddSeconds(5),
        Format = "Excel",
        Status = ReportRenderingStatus.Failed,
        TimeDataRetrieval = 100,
        TimeProcessing = 200,
        TimeRendering = 300,
        ByteCount = 4096,
        RowCount = 12,
        Parameters = parameters
    };

    [Fact]
    public async Task Added_logs_come_back_for_their_report_newest_first()
    {
        var reportId = Guid.NewGuid();
        var start = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc);
        var parameters = new ReportLogParameters { PeriodStart = new DateTime(2024, 4, 1), PeriodEnd = new DateTime(2024, 5, 1) };
        await Get<IReportLogRepository>().AddLogsAsync(Log(reportId, start, parameters), None);
        await Get<IReportLogRepository>().AddLogsAsync(Log(reportId, start.AddHours(1)), None);
        // A log of another report, which must not show up.
        await Get<IReportLogRepository>().AddLogsAsync(Log(Guid.NewGuid(), start.AddHours(2)), None);

        var logs = (await Get<IReportLogRepository>().GetLogsAsync(reportId, None)).ToList();

        // Descending start times: the log from an hour later comes first.
        Assert.Equal([start.AddHours(1), start], logs.Select(l => l.TimeStart));
        // logs[1] is the first log added, the only one with parameters.
        var first = logs[1];
        Assert.Equal((reportId, start.AddSeconds(5), "Excel", ReportRenderingStatus.Failed), (first.ReportId, first.TimeEnd, first.Format, first.Status));
        Assert.Equal((100L, 200L, 300L, 4096, 12), (first.TimeDataRetrieval, first.TimeProcessing, first.TimeRendering, first.ByteCount, first.RowCount));
        Assert.Equal((parameters.PeriodStart, parameters.PeriodEnd), (first.Parameters.PeriodStart, first.Parameters.PeriodEnd));
        Assert.Null(logs[0].Parameters);
    }

    [Fact]
    public async Task Remove_old_log_entries_deletes_those_on_or_before_the_kept_days()
    {
        var reportId = Guid.NewGuid();
        // The test expects a cut at UTC midnight 30 days back. The logs 3 days before and exactly
        // at the limit go; the ones a minute after and now stay, so two remain.
        var limit = DateTime.UtcNow.Date.AddDays(-30);
        foreach (var timeStart in new[] { limit.AddDays(-3), limit, limit.AddMinutes(1), DateTime.UtcNow })
        {
            await Get<IReportLogRepository>().AddLogsAsync(Log(reportId, timeStart), None);
        }

        await Get<IReportLogRepository>().RemoveOldLogEntries(None);

        var kept = await Get<IReportLogRepository>().GetLogsAsync(reportId, None);
        Assert.Equal(2, kept.Count);
        Assert.All(kept, log => Assert.True(log.TimeStart > limit));
    }

    [Fact]
    public async Task Remove_old_log_entries_stops_when_cancelled()
    {
        var reportId = Guid.NewGuid();
        await Get<IReportLogRepository>().AddLogsAsync(Log(reportId, DateTime.UtcNow.AddDays(-60)), None);

        // The token is cancelled before the call. ThrowsAnyAsync also accepts
        // TaskCanceledException, and the old log must still be there afterwards.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Get<IReportLogRepository>().RemoveOldLogEntries(new CancellationToken(true)));

        Assert.Single(await Get<IReportLogRepository>().GetLogsAsync(reportId, None));
    }
}
