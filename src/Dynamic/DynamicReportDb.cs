/*
 * Maps one row of the em2s.DynamicReport table: a report's name, description, owning hierarchy
 * node and entity type, its linked template row, and who last changed it and when.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.Dynamic
{
    [Table("DynamicReport", Schema = "em2s")]
    public class DynamicReportDb
    {
        [Key]
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public Guid HierarchyNodeId { get; set; }
        public string EntityType { get; set; } = null!;
        public DynamicReportTemplateDb Template { get; set; } = null!;

        public string? LastModifiedBy { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }
}
