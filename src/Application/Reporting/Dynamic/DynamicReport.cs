/*
 * Stored report definition linked to a hierarchy node and entity type, carrying its template as
 * raw bytes.
 */
namespace Lordetro.Em2s.Application.Reporting.Dynamic
{
    public class DynamicReport
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid HierarchyNodeId { get; set; }
        public string EntityType { get; set; }
        public byte[] Template { get; set; }
    }
}
