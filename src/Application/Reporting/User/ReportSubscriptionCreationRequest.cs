/*
 * Input for creating a subscription. Unlike ReportSubscription, it has no id, period or
 * publication times.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportSubscriptionCreationRequest
    {
        public Guid ReportId { get; set; }
        public string Subscriber { get; set; }
        public ReportFileFormat FileFormat { get; set; }
        public string DataFilterId { get; set; }
        public ReportPublishingChannelBase PublishingChannel { get; set; }
    }
}
