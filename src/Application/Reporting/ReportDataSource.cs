/*
 * Base type for report data sources, carrying only a string Id.
 */
namespace Lordetro.Em2s.Application.Reporting
{
    public class ReportDataSource
    {
        public string Id { get; set; }
    }
}
