/*
 * Reads, creates, deletes and reschedules report subscriptions stored through the EF Core report
 * context. Listing and creation map a stored row into the ReportSubscription model the same way.
 * That mapping takes the effective period from the subscription or, when it has none, from its
 * report. Creation computes the first publication time from the report's recurring period, using
 * the time service's current time and zone. The publishing-state update later replaces the last
 * and next publication times.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using RallavikSystems.Em2s;

using Lordetro.Em2s.Application.Reporting.Repository.Sql;

using System.Linq.Expressions;

namespace Lordetro.Em2s.Application.Reporting.User
{
    internal class ReportSubscriptionRepository : IReportSubscriptionRepository
    {
        private readonly ReportDbContext dbContext;
        private readonly ITimeService timeService;

        public ReportSubscriptionRepository(ReportDbContext dbContext, ITimeService timeService)
        {
            this.dbContext = dbContext;
            this.timeService = timeService;
        }

        public async Task<IReadOnlyCollection<ReportSubscription>> ListAsync(ReportSubscriptionsQuery query, CancellationToken cancellationToken = default)
        {
            // Each filter is skipped when its query field holds the default value, so an empty
            // query returns every subscription. For example, setting only ReportId and
            // MaxNextPublication lists that report's subscriptions due at or before that time.
            // Report is included because the mapping falls back to the report's period.
            // AsNoTracking keeps these read-only rows out of the change tracker. After
            // AsAsyncEnumerable, the projection runs in memory on the streamed rows.
            return await dbContext.ReportSubscriptions.AsQueryable()
                .Include(r => r.Report)
                .Where(s => (query.SubscriptionId == default || s.Id == query.SubscriptionId) &&
                (query.ReportId == default || s.ReportId == query.ReportId) &&
                (query.Subscriber == default || s.Subscriber == query.Subscriber) &&
                (query.MaxNextPublication == default || s.NextPublication <= query.MaxNextPublication))
                .AsNoTracking()
                .AsAsyncEnumerable()
                .Select(subscriptionDb => new ReportSubscription
                {
                    Id = subscriptionDb.Id,
                    ReportId = subscriptionDb.ReportId,
                    Subscriber = subscriptionDb.Subscriber,
                    Period = subscriptionDb.Period ?? subscriptionDb.Report.Period,
                    IsCustomPeriod = subscriptionDb.Period != null,
                    FileFormat = subscriptionDb.FileFormat,
                    DataFilterId = subscriptionDb.DataFilterId,
                    PublishingChannel = subscriptionDb.PublishingChannel,
                    LastPublication = subscriptionDb.LastPublication,
                    NextPublication = subscriptionDb.NextPublication,
                })
                .ToListAsync(cancellationToken);
        }


        public async Task<ReportSubscription> CreateAsync(
            ReportSubscriptionCreationRequest request, CancellationToken cancellationToken = default)
        {
            // SingleAsync throws when no report matches, so a subscription cannot be created for a
            // missing report. The loaded report stays tracked by this context.
            var report = await dbContext.Reports.AsQueryable().SingleAsync(r => r.ReportId == request.ReportId, cancellationToken);
            var now = this.timeService.GetCurrentUtcTime();
            // The first publication is the next occurrence of the report's recurring period after
            // now, evaluated in the time service's time zone.
            var nextPublication = RecurringPeriodExtensions.ToRecurringPeriod(report.Period).GetNext(now, this.timeService.TimeZone);

            // Period is left null, so a new subscription inherits its report's period and comes
            // back with IsCustomPeriod false. PublishingChannelType records the channel's type
            // name, or null when no channel is given.
            var subscriptionDb = new ReportSubscriptionDb
            {
                ReportId = request.ReportId,
                Subscriber = request.Subscriber,
                FileFormat = request.FileFormat,
                DataFilterId = request.DataFilterId,
                PublishingChannelType = request.PublishingChannel?.TypeName,
                PublishingChannel = request.PublishingChannel,
                NextPublication = nextPublication,
            };

            await dbContext.ReportSubscriptions.AddAsync(subscriptionDb, cancellationToken);
            await dbContext.SaveChangesAsync(cancellationToken);
            // Id is available because EF Core generates the Guid key on add. Report resolves to
            // the report loaded above, which the context tracks and links to the new row through
            // ReportId.
            return new ReportSubscription
            {
                Id = subscriptionDb.Id,
                ReportId = subscriptionDb.ReportId,
                Subscriber = subscriptionDb.Subscriber,
                Period = subscriptionDb.Period ?? subscriptionDb.Report.Period,
                IsCustomPeriod = subscriptionDb.Period != null,
                FileFormat = subscriptionDb.FileFormat,
                DataFilterId = subscriptionDb.DataFilterId,
                PublishingChannel = subscriptionDb.PublishingChannel,
                LastPublication = subscriptionDb.LastPublication,
                NextPublication = subscriptionDb.NextPublication,
            };
        }

        public async Task<bool> DeleteAsync(Guid subscriptionId, CancellationToken cancellationToken = default)
        {
            var subscription = await this.dbContext.ReportSubscriptions.AsQueryable()
                                    .Where(s => s.Id == subscriptionId)
                                    .SingleOrDefaultAsync(cancellationToken);

            // A missing subscription is reported as false rather than as an exception, unlike the
            // delete methods of the attachment and category repositories.
            if (subscription == null)
            {
                return false;
            }

            this.dbContext.ReportSubscriptions.Remove(subscription);
            var writes = await this.dbContext.SaveChangesAsync(cancellationToken);
            // SaveChangesAsync returns the number of rows written, and exactly one write is
            // reported as a successful delete.
            return writes == 1;
        }

        public async Task UpdatePublishingState(ReportSubscriptionPublishingStateUpdateRequest request, CancellationToken cancellationToken = default)
        {
            // Single throws when the subscription does not exist. The entity it loads is tracked,
            // so assigning the two dates is enough for SaveChangesAsync to update the row.
            var subscriptionDb = dbContext.ReportSubscriptions.AsQueryable().Single(s => s.Id == request.SubscriptionId);
            subscriptionDb.LastPublication = request.LastPublication;
            subscriptionDb.NextPublication = request.NextPublication;
            await dbContext.SaveChangesAsync(cancellationToken);
        }
    }
}
