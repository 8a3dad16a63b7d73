/*
 * Stores a report's template file name, size, format and DataInLine flag, with the file bytes in a
 * separate ReportTemplateFileDb entity and the owning report linked through ReportId.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.Reporting.User
{
    internal class ReportTemplateDb
    {
        [Key]
        public Guid TemplateId { get; set; }

        [MaxLength(100), Required]
        public string FileName { get; set; } = null!;
        [Required]
        public int ByteCount { get; set; }
        [Required]
        public bool DataInLine { get; set; }
        [Required]
        public ReportTemplateFormat FileFormat { get; set; }
        [Required]
        public ReportTemplateFileDb TemplateFile { get; set; } = null!;

        public Guid ReportId { get; set; }
        public ReportDb Report { get; set; } = null!;
    }
}
