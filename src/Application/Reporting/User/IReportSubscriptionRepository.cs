/*
 * Lists, creates and deletes report subscriptions, and stores a subscription's last and next
 * publication times; every call takes an optional cancellation token.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public interface IReportSubscriptionRepository
    {
        Task<IReadOnlyCollection<ReportSubscription>> ListAsync(ReportSubscriptionsQuery query, CancellationToken cancellationToken = default);

        Task<ReportSubscription> CreateAsync(ReportSubscriptionCreationRequest request, CancellationToken cancellationToken = default);

        Task<bool> DeleteAsync(Guid subscriptionId, CancellationToken cancellationToken = default);

        Task UpdatePublishingState(ReportSubscriptionPublishingStateUpdateRequest request, CancellationToken cancellationToken = default);
    }
}
