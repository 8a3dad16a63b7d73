/*
 * The hierarchy node whose own and ancestors' dynamic reports are listed.
 */
using RallavikSystems.Em2s.Hierarchies;

namespace Lordetro.Em2s.Application.Reporting.Dynamic
{
    public class DynamicReportQuery
    {
        public HierarchyNode HierarchyNode { get; set; }
    }
}
