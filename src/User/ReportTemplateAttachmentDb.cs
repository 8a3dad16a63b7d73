/*
 * Holds the metadata of a template attachment, with the file bytes in a separate TemplateFile
 * entity so that reads without Include skip them; CreationDate decides which attachments a purge
 * removes.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.Reporting.User
{
    internal class ReportTemplateAttachmentDb
    {
        [Key]
        public Guid TemplateId { get; set; }

        [MaxLength(100), Required]
        public string FileName { get; set; } = null!;
        [Required]
        public int ByteCount { get; set; }
        [Required]
        public ReportTemplateFormat FileFormat { get; set; }
        [Required]
        public DateTime CreationDate { get; set; }
        [Required]
        public ReportTemplateFileAttachmentDb TemplateFile { get; set; } = null!;
    }
}
