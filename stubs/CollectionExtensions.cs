// Stand-in for the RallavikSystems.Em2s framework's collection extensions.
namespace RallavikSystems.Em2s
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
