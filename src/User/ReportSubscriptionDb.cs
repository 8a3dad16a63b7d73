/*
 * Maps a report subscription to the em2s.ReportSubscription table: who receives which report, in
 * what file format, over which publishing channel, and when it was last and will next be
 * published.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.User
{
    [Table("ReportSubscription", Schema = "em2s")]
    internal class ReportSubscriptionDb
    {
        [Key]
        public Guid Id { get; set; }
        public Guid ReportId { get; set; }
        public virtual ReportDb Report { get; set; } = null!;
        [MaxLength(250), Required]
        public string Subscriber { get; set; } = null!;
        /// <summary>
        /// A null period means the subscription follows its report's period, which the repository
        /// resolves when it maps the row.
        /// </summary>
        [MaxLength(250)]
        public ReportPeriod? Period { get; set; }
        public ReportFileFormat FileFormat { get; set; }
        public string? DataFilterId { get; set; }
        public string? PublishingChannelType { get; set; }
        public ReportPublishingChannelBase? PublishingChannel { get; set; }
        public DateTime? LastPublication { get; set; }
        public DateTime NextPublication { get; set; }
    }
}
