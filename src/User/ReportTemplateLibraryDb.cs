/*
 * Maps a reusable library template to the em2s.ReportTemplateLibrary table, with a name, an
 * optional description, file metadata and a required category. The file bytes live in a separate
 * ReportTemplateLibraryFileDb entity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.User
{
    [Table("ReportTemplateLibrary", Schema = "em2s")]
    internal class ReportTemplateLibraryDb
    {
        [Key]
        public Guid TemplateLibraryId { get; set; }

        [Required, MaxLength(100)]
        public string Name { get; set; } = null!;
        [MaxLength(1000)]
        public string? Description { get; set; }
        [MaxLength(100), Required]
        public string FileName { get; set; } = null!;
        [Required]
        public int ByteCount { get; set; }
        [Required]
        public bool DataInLine { get; set; }
        [Required]
        public ReportTemplateFormat FileFormat { get; set; }
        [Required]
        public ReportTemplateLibraryFileDb TemplateFile { get; set; } = null!;
        /// <summary>
        /// The category repository queries this reference and refuses to delete a category while
        /// any template here points to it.
        /// </summary>
        [Required]
        public ReportTemplateLibraryCategoryDb Category { get; set; } = null!;
    }
}
