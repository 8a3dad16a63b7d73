/*
 * Registers the reporting SQL repositories and their ReportDbContext in the service collection.
 * The infrastructure entry point forwards to AddReportingSqlRepositories and passes the context's
 * own builder action as the DbContext options callback, so the caller chooses the database
 * provider and connection.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RallavikSystems.Em2s.Runtime;
using Lordetro.Em2s.Application.Reporting.Dynamic;
using Lordetro.Em2s.Application.Reporting.Repository.Sql;
using Lordetro.Em2s.Application.Reporting.User;

namespace Lordetro.Em2s.Application.Reporting;

/// <summary>
/// Configuration extension
/// </summary>
[ExcludeFromCodeCoverage]
public static class ReportingSqlRepositoriesExtensions
{
    /// <summary>
    /// Configure Reporting repository
    /// </summary>
    /// <remarks>
    /// Warning: should not be a simple WebApplicationBuilder extensions, because it is called in the runtime override configure
    /// </remarks>
    public static void ConfigureReportingDatabaseInfrastructure(this InfrastructureInitializationContext context)
    {
        // The lambda defers the call: ContextBuilderAction runs when the DbContext options are
        // built, not at registration time.
        context.Services.AddReportingSqlRepositories(dbContext =>
        {
           context.ContextBuilderAction(dbContext);
        });
    }

    public static IServiceCollection AddReportingSqlRepositories(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // All repositories are scoped like the context, so within one scope they share a single
        // ReportDbContext instance.
        services.AddScoped<IReportRepository, ReportRepository>();
        services.AddScoped<IReportAttachmentRepository, ReportAttachmentRepository>();
        services.AddScoped<IReportLogRepository, ReportLogRepository>();
        services.AddScoped<IReportSubscriptionRepository, ReportSubscriptionRepository>();
        services.AddScoped<IReportTemplateLibraryRepository, ReportTemplateLibraryRepository>();
        services.AddScoped<IReportTemplateLibraryCategoryRepository, ReportTemplateLibraryCategoryRepository>();
        services.AddScoped<IDynamicReportRepository, DynamicReportRepository>();

        services.AddDbContext<ReportDbContext>(optionsAction);

        // Returning the collection lets further registrations be chained.
        return services;
    }
}
