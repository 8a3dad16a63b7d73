/*
 * Reads and writes dynamic reports through ReportDbContext and maps table rows to DynamicReport
 * objects. GetAllAsync returns summaries without template content. GetAsync loads one report
 * together with its template bytes. UpsertAsync inserts or updates a report and stamps it with the
 * current user and UTC time from the injected services. DeleteAsync removes a report by id.
 */
using Microsoft.EntityFrameworkCore;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Reporting.Repository.Sql;
using Lordetro.Em2s.Application.Web.API.Identity;
using System.Collections.Immutable;

namespace Lordetro.Em2s.Application.Reporting.Dynamic
{
    internal class DynamicReportRepository(
        ReportDbContext dbContext,
        IIdentityService identityService,
        ITimeService timeService
    ) : IDynamicReportRepository
    {
        /// <summary>
        /// Reads every report row and filters them in memory against the query's hierarchy ids.
        /// Template is not loaded here, so every returned report has a null Template.
        /// </summary>
        public async Task<IReadOnlyCollection<DynamicReport>> GetAllAsync(DynamicReportQuery query, CancellationToken cancellationToken = default)
        {
            IQueryable<DynamicReportDb> reportsDb = dbContext.DynamicReports
                .AsQueryable()
                .AsNoTracking();

            // With no HierarchyNode the set is empty, so no row matches and the result is an empty
            // list.
            ISet<Guid> hierarchyIds = (ISet<Guid>)query.HierarchyNode?
                .GetNodeHierarchyIds()
                .ToHashSet()
                ?? ImmutableHashSet<Guid>.Empty;

            List<DynamicReport> reports = [];
            await foreach (DynamicReportDb reportDb in reportsDb
                .ToAsyncEnumerable()
                .WithCancellation(cancellationToken))
            {
                // Only rows whose HierarchyNodeId is in the set are kept. For example, a set of
                // {A, B} keeps rows on node A or B and drops rows on node C.
                if (hierarchyIds.Contains(reportDb.HierarchyNodeId))
                {
                    reports.Add(new DynamicReport
                    {
                        Id = reportDb.Id,
                        Name = reportDb.Name,
                        Description = reportDb.Description,
                        HierarchyNodeId = reportDb.HierarchyNodeId,
                        EntityType = reportDb.EntityType,
                    });
                }
            }
            return reports;
        }

        public async Task<DynamicReport?> GetAsync(Guid id, CancellationToken cancellationToken = default)
        {
            // SingleOrDefaultAsync throws if more than one row has this id and returns null if
            // none does.
            DynamicReportDb? reportDb = await dbContext.DynamicReports
                .AsQueryable()
                .AsNoTracking()
                .Include(r => r.Template)
                .SingleOrDefaultAsync(r => r.Id == id, cancellationToken);
            if (reportDb is null)
            {
                return null;
            }
            return new DynamicReport
            {
                Id = reportDb.Id,
                Name = reportDb.Name,
                Description = reportDb.Description,
                HierarchyNodeId = reportDb.HierarchyNodeId,
                EntityType = reportDb.EntityType,
                Template = reportDb.Template?.Content,
            };
        }

        public async Task<DynamicReport> UpsertAsync(DynamicReport report, CancellationToken cancellationToken = default)
        {
            // The row is tracked here, unlike in the read methods, so the property changes below
            // are saved by SaveChangesAsync.
            DynamicReportDb? reportDb = await dbContext.DynamicReports
                .AsQueryable()
                .Include(r => r.Template)
                .SingleOrDefaultAsync(r => r.Id == report.Id, cancellationToken);
            if (reportDb is null)
            {
                // A new report gets a template row that shares its id, so each report has its own
                // template.
                reportDb = new DynamicReportDb
                {
                    Id = report.Id,
                    Template = new DynamicReportTemplateDb
                    {
                        Id = report.Id
                    }
                };
                dbContext.Add(reportDb);
            }

            reportDb.Name = report.Name;
            reportDb.Description = report.Description;
            reportDb.HierarchyNodeId = report.HierarchyNodeId;
            reportDb.EntityType = report.EntityType;
            reportDb.LastModifiedBy = identityService.CurrentUserId;
            reportDb.LastModifiedDate = timeService.GetCurrentUtcTime();
            // A null Template leaves the stored content unchanged, so an update can change the
            // metadata without resending the template.
            if (report.Template is not null)
            {
                reportDb.Template.Content = report.Template;
            }

            await dbContext.SaveChangesAsync(cancellationToken);
            // The caller's object is returned as it was passed in; the audit fields set above are
            // not copied onto it.
            return report;
        }

        public async Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default)
        {
            // The template is loaded with the report so that both rows are tracked before Remove
            // is called.
            DynamicReportDb? reportDb = await dbContext.DynamicReports
                .AsQueryable()
                .Include(r => r.Template)
                .SingleOrDefaultAsync(r => r.Id == id, cancellationToken);
            if (reportDb is null)
            {
                // False tells the caller that no report had this id.
                return false;
            }

            dbContext.DynamicReports.Remove(reportDb);
            await dbContext.SaveChangesAsync(cancellationToken);
            return true;
        }
    }
}
