// Stand-in for the RallavikSystems.Em2s runtime's context, which the host builds and hands to each infrastructure part.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace RallavikSystems.Em2s.Runtime
{
    public class InfrastructureInitializationContext
    {
        public IServiceCollection Services { get; set; }

        public Action<DbContextOptionsBuilder> ContextBuilderAction { get; set; }
    }
}
