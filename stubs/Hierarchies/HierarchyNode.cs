// Stand-in for the RallavikSystems.Em2s framework's hierarchy node.
namespace RallavikSystems.Em2s.Hierarchies
{
    public class HierarchyNode
    {
        public Guid Id { get; set; }

        public HierarchyNode Parent { get; set; }

        public IEnumerable<Guid> GetNodeHierarchyIds()
        {
            for (var node = this; node is not null; node = node.Parent)
            {
                yield return node.Id;
            }
        }
    }
}
