/*
 * One page of reports together with a total report count.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportsChunk
    {
        public ICollection<Report> Reports { get; set; }
        public int TotalReportsCount { get; set; }
    }
}
