/*
 * Persists one time series of a collection in the em2s.ReportTimeSeriesInstance table. It holds
 * the same position, display type, inclusion flags and data source as the ReportTimeSeries model,
 * plus its aggregations.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.User
{
    [Table("ReportTimeSeriesInstance", Schema = "em2s")]
    internal class ReportTimeSeriesDb
    {
        public int Id { get; set; }
        /// <summary>
        /// Foreign key to the owning ReportTimeSeriesCollectionDb, while Id serves as the primary
        /// key by naming convention.
        /// </summary>
        public int CollectionId { get; set; }

        public int Position { get; set; }
        public bool IncludeDate { get; set; }
        public ReportTimeSeriesDisplayValueType DisplayValueType { get; set; }
        public bool IncludeDataComment { get; set; }
        public bool IncludeDataValidity { get; set; }
        public bool IncludeDataQuality { get; set; }
        public bool IncludePreviousData { get; set; }
        public bool IncludeNextData { get; set; }
        public bool IncludeTimeSeriesInfos { get; set; }

        public ReportDataSource DataSource { get; set; } = null!;
        public ReportTimeSeriesCollectionDb TimeSeriesCollection { get; set; } = null!;
        public ICollection<ReportTimeSeriesAggregationDb> Aggregations { get; set; } = null!;
    }
}
