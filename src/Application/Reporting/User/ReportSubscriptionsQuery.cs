/*
 * Subscription listing criteria. SubscriptionId is a non-nullable Guid, while ReportId and
 * MaxNextPublication are nullable.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportSubscriptionsQuery
    {
        public Guid SubscriptionId { get; set; }
        public Guid? ReportId { get; set; }
        public string Subscriber { get; set; }
        public DateTime? MaxNextPublication { get; set; }
    }
}
