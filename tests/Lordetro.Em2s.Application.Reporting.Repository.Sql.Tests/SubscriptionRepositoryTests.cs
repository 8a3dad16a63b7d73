/*
 * Tests the subscription repository against a real database. A subscription is created for a
 * report, its next publication is computed from the period in FakeTimeService's Paris zone, its
 * publishing state is updated, queries filter it, and then it is deleted. A theory checks the
 * recurring-period arithmetic on its own, with no database. The helpers resolve their repository
 * through Get, so each step runs in a new scope.
 */
using System.Globalization;
using Lordetro.Em2s.Application.Reporting.User;
using Xunit;

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Tests;

public class SubscriptionRepositoryTests : ReportingDatabase
{
    /// <summary>
    /// Daily at 06:00 local time: the offset is added to the start of each day.
    /// </summary>
    private static readonly ReportPeriod Daily = new() { PeriodType = ReportPeriodType.Day, Offset = TimeSpan.FromHours(6) };

    /// <summary>
    /// Creates a report owned by "alice" under a random parent with no time series, only so that
    /// subscriptions have a report id to point at.
    /// </summary>
    private async Task<Guid> ReportAsync(ReportPeriod period) =>
        (await Get<IReportRepository>().SaveAsync(new ReportCreationRequest
        {
            Name = "Report",
            ParentId = Guid.NewGuid(),
            Period = period,
            LanguageCode = "en",
            TimeSeriesCollection = new ReportTimeSeriesCollectionCreationRequest { TimeSeries = [] }
        }, "alice", CancellationToken.None)).Id;

    private Task<ReportSubscription> SubscribeAsync(Guid reportId, string subscriber) =>
        Get<IReportSubscriptionRepository>().CreateAsync(new ReportSubscriptionCreationRequest
        {
            ReportId = reportId,
            Subscriber = subscriber,
            FileFormat = ReportFileFormat.Png,
            DataFilterId = "filter-1",
            PublishingChannel = new ReportPublishingChannelBase { TypeName = "email" }
        });

    [Fact]
    public async Task Subscribe_list_record_a_publication_and_unsubscribe()
    {
        var reportId = await ReportAsync(Daily);

        var created = await SubscribeAsync(reportId, "bob");

        // 10:30 UTC is 11:30 in Paris: the next 06:00 there is tomorrow's, 05:00 UTC.
        Assert.Equal(new DateTime(2024, 3, 14, 5, 0, 0, DateTimeKind.Utc), created.NextPublication);
        Assert.Equal((Daily, false, "email", ReportFileFormat.Png, "filter-1"), (created.Period, created.IsCustomPeriod, created.PublishingChannel.TypeName, created.FileFormat, created.DataFilterId));
        // The channel's TypeName is stored in a column of its own, which this raw SQL checks.
        Assert.Equal(1, await ScalarAsync<long>("SELECT count(*) FROM em2s.\"ReportSubscription\" WHERE publishing_channel_type = 'email'"));

        var published = new DateTime(2024, 3, 14, 5, 0, 2, DateTimeKind.Utc);
        await Get<IReportSubscriptionRepository>().UpdatePublishingState(new ReportSubscriptionPublishingStateUpdateRequest { SubscriptionId = created.Id, LastPublication = published, NextPublication = published.AddDays(1) });

        var listed = Assert.Single(await Get<IReportSubscriptionRepository>().ListAsync(new ReportSubscriptionsQuery()));
        Assert.Equal((created.Id, "bob", "email", published, published.AddDays(1)), (listed.Id, listed.Subscriber, listed.PublishingChannel.TypeName, listed.LastPublication, listed.NextPublication));

        Assert.True(await Get<IReportSubscriptionRepository>().DeleteAsync(created.Id));
        // The second delete finds nothing and returns false instead of throwing.
        Assert.False(await Get<IReportSubscriptionRepository>().DeleteAsync(created.Id));
        Assert.Empty(await Get<IReportSubscriptionRepository>().ListAsync(new ReportSubscriptionsQuery()));
        // A report id with no report behind it is refused with InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => SubscribeAsync(Guid.NewGuid(), "bob"));
    }

    [Fact]
    public async Task List_filters_by_each_member_of_the_query_and_falls_back_to_the_report_period()
    {
        var first = await ReportAsync(Daily);
        var second = await ReportAsync(new ReportPeriod { PeriodType = ReportPeriodType.Month });
        var bobFirst = await SubscribeAsync(first, "bob");
        var carolFirst = await SubscribeAsync(first, "carol");
        var bobSecond = await SubscribeAsync(second, "bob");
        // Writes a custom period straight into carol's row; ScalarAsync only runs the UPDATE and
        // its result is ignored. The assertions below show PeriodType 0 read back as Hour, with
        // IsCustomPeriod set.
        await ScalarAsync<int>($"UPDATE em2s.\"ReportSubscription\" SET period = '{{\"PeriodType\":0}}' WHERE id = '{carolFirst.Id}'");

        async Task<IEnumerable<Guid>> List(ReportSubscriptionsQuery query) =>
            (await Get<IReportSubscriptionRepository>().ListAsync(query)).Select(s => s.Id).Order();

        Assert.Equal(new[] { bobFirst.Id, carolFirst.Id, bobSecond.Id }.Order(), await List(new ReportSubscriptionsQuery()));
        Assert.Equal([carolFirst.Id], await List(new ReportSubscriptionsQuery { SubscriptionId = carolFirst.Id }));
        Assert.Equal(new[] { bobFirst.Id, carolFirst.Id }.Order(), await List(new ReportSubscriptionsQuery { ReportId = first }));
        Assert.Equal(new[] { bobFirst.Id, bobSecond.Id }.Order(), await List(new ReportSubscriptionsQuery { Subscriber = "bob" }));
        // bobFirst and carolFirst share the next 06:00 publication, so the bound includes its own
        // value; bobSecond's monthly run at April 1 00:00 Paris is later and is left out.
        Assert.Equal(new[] { bobFirst.Id, carolFirst.Id }.Order(), await List(new ReportSubscriptionsQuery { MaxNextPublication = bobFirst.NextPublication }));

        var all = await Get<IReportSubscriptionRepository>().ListAsync(new ReportSubscriptionsQuery());
        // bob kept the report's period, so his subscription comes back as Daily with
        // IsCustomPeriod false.
        Assert.Equal((Daily, false), all.Where(s => s.Id == bobFirst.Id).Select(s => (s.Period, s.IsCustomPeriod)).Single());
        Assert.Equal((ReportPeriodType.Hour, true), all.Where(s => s.Id == carolFirst.Id).Select(s => (s.Period.PeriodType, s.IsCustomPeriod)).Single());
        Assert.Equal(ReportPeriodType.Month, all.Single(s => s.Id == bobSecond.Id).Period.PeriodType);
    }

    /// <summary>
    /// In Paris (UTC+1 until 31 March 02:00, UTC+2 after), Day with no offset gives midnight of the
    /// 14th, 23:00 UTC, and a now that falls exactly on a period start moves to the next one. Week
    /// gives Monday 18 March; Week plus 1 day 8 hours gives Tuesday 08:00 local, 07:00 UTC. Month
    /// gives 1 April at UTC+2, 22:00 UTC on 31 March; Month plus 12 days gives 13 April. Year plus
    /// 90 days gives 31 March 00:00, still UTC+1. Hour with a 3-hour offset matches no offset.
    /// </summary>
    [Theory]
    [InlineData(ReportPeriodType.Hour, null, "2024-03-13T10:30:15Z", "2024-03-13T11:00:00Z")]
    [InlineData(ReportPeriodType.Hour, "00:15:00", "2024-03-13T10:30:15Z", "2024-03-13T11:15:00Z")]
    [InlineData(ReportPeriodType.Hour, "03:00:00", "2024-03-13T10:30:15Z", "2024-03-13T11:00:00Z")]
    [InlineData(ReportPeriodType.Day, null, "2024-03-13T10:30:15Z", "2024-03-13T23:00:00Z")]
    [InlineData(ReportPeriodType.Day, null, "2024-03-13T23:00:00Z", "2024-03-14T23:00:00Z")]
    [InlineData(ReportPeriodType.Week, null, "2024-03-13T10:30:15Z", "2024-03-17T23:00:00Z")]
    [InlineData(ReportPeriodType.Week, "1.08:00:00", "2024-03-13T10:30:15Z", "2024-03-19T07:00:00Z")]
    [InlineData(ReportPeriodType.Month, null, "2024-03-13T10:30:15Z", "2024-03-31T22:00:00Z")]
    [InlineData(ReportPeriodType.Month, "12.00:00:00", "2024-03-13T10:30:15Z", "2024-04-12T22:00:00Z")]
    [InlineData(ReportPeriodType.Year, null, "2024-03-13T10:30:15Z", "2024-12-31T23:00:00Z")]
    [InlineData(ReportPeriodType.Year, "90.00:00:00", "2024-03-13T10:30:15Z", "2024-03-30T23:00:00Z")]
    public void Next_publication_is_the_first_period_start_plus_offset_after_now_in_the_time_zone(ReportPeriodType periodType, string offset, string now, string expected)
    {
        var period = new ReportPeriod { PeriodType = periodType, Offset = offset is null ? null : TimeSpan.Parse(offset, CultureInfo.InvariantCulture) };

        var next = period.ToRecurringPeriod().GetNext(Utc(now), TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris"));

        Assert.Equal(Utc(expected), next);
    }

    /// <summary>
    /// AdjustToUniversal keeps the "Z" instants as UTC DateTimes instead of turning them into the
    /// machine's local time.
    /// </summary>
    private static DateTime Utc(string text) => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
}
