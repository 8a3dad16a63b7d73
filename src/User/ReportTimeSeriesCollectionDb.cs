/*
 * Groups the time series of a report in the em2s.ReportTimeSeriesCollection table and stores two
 * data buffer counts alongside them.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.User
{
    [Table("ReportTimeSeriesCollection", Schema = "em2s")]
    internal class ReportTimeSeriesCollectionDb
    {
        [Key]
        public int CollectionId { get; set; }

        public int DataBufferAfter { get; set; }
        public int DataBufferBefore { get; set; }

        public ICollection<ReportTimeSeriesDb> TimeSeries { get; set; } = null!;
    }
}
