/*
 * Holds a library template's raw file bytes in the em2s.ReportTemplateLibraryFile table, keyed by
 * the template identifier.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.User
{
    [Table("ReportTemplateLibraryFile", Schema = "em2s")]
    internal class ReportTemplateLibraryFileDb
    {
        [Key]
        public Guid TemplateId { get; set; }

        [Required]
        public byte[] Content { get; set; } = null!;
    }
}
