/*
 * New publication times for one subscription; the last may be null, the next may not.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportSubscriptionPublishingStateUpdateRequest
    {
        public Guid SubscriptionId { get; set; }
        public DateTime? LastPublication { get; set; }
        public DateTime NextPublication { get; set; }
    }
}
