/*
 * Gives the Postgres base factory a delegate that builds a ReportDbContext from whatever options
 * the base supplies; the null-forgiving operator passes those options on unchecked.
 */
using System.Diagnostics.CodeAnalysis;
using RallavikSystems.Em2s;
using Lordetro.Em2s.Application.Reporting.Repository.Sql;

namespace Lordetro.Em2s.Application.Reporting;

[ExcludeFromCodeCoverage]
internal class ReportDbContextFactory: BasePostgresDbContextFactory<ReportDbContext>
{
    #pragma warning disable CS8618
    // ReSharper disable once NotNullMemberIsNotInitialized
    public ReportDbContextFactory() : base(opt =>
        // ReSharper disable once NotNullMemberIsNotInitialized
        new ReportDbContext(opt!)) {
    }
    #pragma warning restore CS8618
}
