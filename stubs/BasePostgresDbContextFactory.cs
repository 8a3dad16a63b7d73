// Stand-in for the RallavikSystems.Em2s framework's design-time factory, through which `dotnet ef` builds a context.
// The connection string comes from the environment variable REPORTING_DB_CONNECTION_STRING.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace RallavikSystems.Em2s
{
    public abstract class BasePostgresDbContextFactory<TContext> : IDesignTimeDbContextFactory<TContext>
        where TContext : DbContext
    {
        public const string ConnectionStringVariable = "REPORTING_DB_CONNECTION_STRING";

        private readonly Func<DbContextOptions<TContext>, TContext> contextFactory;

        protected BasePostgresDbContextFactory(Func<DbContextOptions<TContext>, TContext> contextFactory)
        {
            this.contextFactory = contextFactory;
        }

        public TContext CreateDbContext(string[] args)
        {
            var connectionString = Environment.GetEnvironmentVariable(ConnectionStringVariable)
                ?? throw new InvalidOperationException($"The environment variable {ConnectionStringVariable} holds no connection string.");

            var options = new DbContextOptionsBuilder<TContext>()
                .UseNpgsql(connectionString)
                .UseSnakeCaseNamingConvention()
                .Options;

            return contextFactory(options);
        }
    }
}
