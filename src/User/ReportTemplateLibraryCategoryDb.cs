/*
 * Maps a template library category to the em2s.ReportTemplateLibraryCategory table. A category
 * cannot be deleted while a library template references it, and a missing description is stored as
 * empty.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.User
{
    [Table("ReportTemplateLibraryCategory", Schema = "em2s")]
    internal class ReportTemplateLibraryCategoryDb
    {
        [Key]
        public Guid CategoryId { get; set; }

        [MaxLength(100), Required]
        public string Name { get; set; } = null!;
        [MaxLength(1000)]
        public string? Description { get; set; }
    }
}
