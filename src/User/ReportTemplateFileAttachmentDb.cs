/*
 * Holds an attachment's raw file bytes, which are loaded only when a query includes them.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.Reporting.User
{

    internal class ReportTemplateFileAttachmentDb
    {
        [Key]
        public Guid TemplateId { get; set; }

        [Required]
        public byte[] Content { get; set; } = null!;
    }
}
