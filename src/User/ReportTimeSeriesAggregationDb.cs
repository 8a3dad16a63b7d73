/*
 * Maps one aggregation applied to a report time series, stored in em2s.ReportTimeSeriesAggregation
 * with its method, maximum gap, period and date flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.User
{
    [Table("ReportTimeSeriesAggregation", Schema = "em2s")]
    internal class ReportTimeSeriesAggregationDb
    {
        /// <summary>
        /// Named Id, so EF Core takes it as the primary key by convention.
        /// </summary>
        public int Id { get; set; }

        [Required]
        public int Position { get; set; }
        [Required]
        public ReportAggregationMethodType AggregationMethod { get; set; }
        [Required]
        public TimeSpan MaximumGap { get; set; }
        [Required]
        public bool IncludeDate { get; set; }
        [Required]
        public ReportPeriod Period { get; set; }

        /// <summary>
        /// Nullable foreign key to the owning ReportTimeSeriesDb row.
        /// </summary>
        public int? TimeSeriesId { get; set; }
        public ReportTimeSeriesDb TimeSeries { get; set; } = null!;
    }
}
