/*
 * Maps the em2s.DynamicReportTemplate table, which holds a report's required template bytes under
 * the same id as its report.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.Dynamic
{
    [Table("DynamicReportTemplate", Schema = "em2s")]
    public class DynamicReportTemplateDb
    {
        [Key]
        public Guid Id { get; set; }
        public DynamicReportDb? Report { get; set; }
        [Required]
        public byte[] Content { get; set; } = null!;
    }
}
