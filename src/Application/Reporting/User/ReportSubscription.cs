/*
 * Subscription that delivers a report to a subscriber in one file format through a publishing
 * channel, with a data filter id and a period that may be custom. LastPublication is nullable
 * while NextPublication is not.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportSubscription
    {
        public Guid Id { get; set; }
        public Guid ReportId { get; set; }
        public string Subscriber { get; set; }
        public ReportPeriod Period { get; set; }
        public bool IsCustomPeriod { get; set; }
        public ReportFileFormat FileFormat { get; set; }
        public string DataFilterId { get; set; }
        public ReportPublishingChannelBase PublishingChannel { get; set; }
        public DateTime? LastPublication { get; set; }
        public DateTime NextPublication { get; set; }
    }
}
