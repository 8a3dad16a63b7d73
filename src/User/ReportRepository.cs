/*
 * Reads and writes reports through an Entity Framework Core context: creating, cloning, updating,
 * deleting, fetching and paging report rows together with their time-series collections,
 * aggregations and templates. On the read side a query is built whose includes depend on the
 * expand option, GetInternalAsync or ListInternalAsync turn it into rows, and TranslateReport maps
 * each row to a Report, loading the referenced library template with a separate query. The write
 * methods change entities tracked by the shared context and save once at the end, so work done by
 * UpdateReportTemplateAsync, UpdateReportTimeSeriesCollection and
 * RefreshReportSubscriptionNextPublicationAsync is committed by UpdateAsync's single
 * SaveChangesAsync. Time-series positions are stored with gaps where a requested series had no
 * data source, and TranslateReport fills those gaps back with empty entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;

using RallavikSystems.Em2s;
using Lordetro.Em2s.Application.Reporting.Repository.Sql;

namespace Lordetro.Em2s.Application.Reporting.User
{
    /// <summary>
    /// Implements IReportRepository over ReportDbContext; report types are resolved through
    /// IReportTypeService and subscription publication times through ITimeService.
    /// </summary>
    internal class ReportRepository: IReportRepository
    {
        /// <summary>
        /// Keeps the three dependencies for the lifetime of the instance; every method uses the
        /// same context, so entities it tracks stay tracked across calls on this instance.
        /// </summary>
        public ReportRepository(ReportDbContext dbContext, IReportTypeService reportTypeService, ITimeService timeService)
        {
            this.dbContext = dbContext;
            this.reportTypeService = reportTypeService;
            this.timeService = timeService;
        }

        /// <inheritdoc />
        public async Task DeleteAsync(System.Guid reportId, System.Threading.CancellationToken cancellationToken)
        {
            // The collection, template and subscriptions are included so they are loaded and
            // tracked with the report when it is removed; SingleOrDefaultAsync throws if more than
            // one row matches the id.
            ReportDb dbReport = await dbContext.Reports
                                               .Include(r => r.TimeSeriesCollection)
                                               .Include(r => r.ReportTemplate)
                                               .Include(r => r.Subscriptions)
                                               .SingleOrDefaultAsync(r => r.ReportId == reportId, cancellationToken);

            // A missing id is reported as ReportNotFoundException rather than a silent no-op.
            if(dbReport == null)
            {
                // The resource message is formatted with the current culture and receives the
                // report id and the repository name as arguments.
                throw new ReportNotFoundException(StringHelper.FormatCurrentCulture(ReportingRepositorySqlResources.ItemNotFound, reportId, nameof(ReportRepository)));
            }

            // The time-series collection is removed explicitly before the report; both deletions
            // are sent together by the single SaveChangesAsync below.
            dbContext.Remove(dbReport.TimeSeriesCollection);
            dbContext.Remove(dbReport);

            await dbContext.SaveChangesAsync(cancellationToken);
        }

        /// <inheritdoc />
        public async Task<ReportTemplateFile> DownloadTemplateFileAsync(System.Guid templateId, System.Threading.CancellationToken cancellationToken)
        {
            // TemplateFile is included because the template content lives in its own entity and
            // would otherwise not be loaded.
            ReportTemplateDb dbReportTemplate = await dbContext.Templates
                                                               .Include(r => r.TemplateFile)
                                                               .Where(elt => elt.TemplateId == templateId)
                                                               .SingleOrDefaultAsync(cancellationToken);

            // A missing template id raises ReportTemplateNotFoundException.
            if(dbReportTemplate == null)
            {
                throw new ReportTemplateNotFoundException($"The report template with identifier '{templateId}' was not found in the database.");
            }

            // Copies the stored bytes and file metadata into the returned object; the file content
            // comes from the included TemplateFile entity.
            return new ReportTemplateFile {Content = dbReportTemplate.TemplateFile.Content, FileFormat = dbReportTemplate.FileFormat, FileName = dbReportTemplate.FileName, TemplateId = dbReportTemplate.TemplateId};
        }

        /// <inheritdoc />
        public async Task<ReportsChunk> ListAsync(IEnumerable<System.Guid> parentIds, int skip, int take, ReportQueryRecursionOption queryRecursionOption, ReportQueryExpandType queryExpand, ReportQueryFilter queryFilter, CancellationToken cancellationToken)
        {
            // List limitation to 50 reports maximum if take is not defined
            int limit = (take > 256) ? 256 : take == 0 ? 50 : take;
            // The limit computed just above defaults a take of 0 to 50 and caps it at 256, so take
            // 0 gives 50, take 100 gives 100 and take 300 gives 256.
            IQueryable<ReportDb> reports;
            // None loads only the template; All also loads the time-series collection, its series
            // and their aggregations, which TranslateReport needs to fill the series list. Any
            // other value throws ArgumentOutOfRangeException before a query runs.
            switch(queryExpand)
            {
                case ReportQueryExpandType.None:
                    // Only reports whose ParentId is in parentIds are kept; an empty parentIds
                    // sequence matches no report.
                    reports = dbContext.Reports
                                       .Include(r => r.ReportTemplate)
                                       .AsQueryable()
                                       .Where(elt => parentIds.Any(p => p == elt.ParentId));
                    break;
                case ReportQueryExpandType.All:
                    reports = dbContext.Reports
                                       .Include(r => r.TimeSeriesCollection)
                                       .ThenInclude(g => g.TimeSeries)
                                       .ThenInclude(a => a.Aggregations)
                                       .Include(r => r.ReportTemplate)
                                       .Where(elt => parentIds.Any(p => p == elt.ParentId));
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(queryExpand), queryExpand, null);
            }

            // Each filter that is set adds another Where clause, so the filters combine with AND;
            // a null filter leaves the parent selection unchanged.
            if(queryFilter != null)
            {
                if(!string.IsNullOrEmpty(queryFilter.ReportName))
                {
                    // Both sides are upper-cased so the name match ignores case: a filter of
                    // "sales" matches a report named "Monthly SALES".
                    string upperCaseName = queryFilter.ReportName.ToUpper();
                    reports = reports.Where(e => e.Name.ToUpper().Contains(upperCaseName));
                }

                // The report type id must match exactly; an empty or null filter value skips this
                // clause.
                if(!string.IsNullOrEmpty(queryFilter.ReportTypeId))
                {
                    reports = reports.Where(e => e.ReportTypeId == queryFilter.ReportTypeId);
                }

                if(queryFilter.ReportPeriodTypes != null)
                {
                    // Each string is parsed with Enum.Parse, which is case-sensitive and throws
                    // ArgumentException for an unknown name; an empty list matches no report
                    // because Contains is then always false.
                    var periodTypes = queryFilter.ReportPeriodTypes.Select(Enum.Parse<ReportPeriodType>).ToArray();
                    reports = reports.Where(e => periodTypes.Contains(e.PeriodType));
                }
            }

            // Sorting by name before Skip and Take gives the pages a defined order; the unpaged
            // query is kept in reports for the count below.
            IQueryable<ReportDb> pagedReports = reports.OrderBy(elt => elt.Name).Skip(skip).Take(limit);

            // The page is mapped first and the total is counted on the filtered but unpaged query
            // afterwards, one after the other: with 120 matching reports, skip 100 and take 50,
            // Reports holds 20 items and TotalReportsCount is 120.
            return new ReportsChunk {Reports = await ListInternalAsync(pagedReports, queryExpand, cancellationToken), TotalReportsCount = await reports.CountAsync(cancellationToken)};
        }

        /// <inheritdoc />
        public Task<Report> GetAsync(System.Guid reportId, ReportQueryExpandType queryExpand, System.Threading.CancellationToken cancellationToken)
        {
            // GetAsync is not async, so an unknown expand value throws ArgumentOutOfRangeException
            // directly instead of through the returned task.
            IQueryable<ReportDb> reports;
            // The includes match those of ListAsync so one report and a listed report are mapped
            // the same way.
            switch(queryExpand)
            {
                case ReportQueryExpandType.None:
                    reports = dbContext.Reports.AsQueryable()
                                       .Include(r => r.ReportTemplate)
                                       .Where(elt => elt.ReportId == reportId);
                    break;
                case ReportQueryExpandType.All:
                    reports = dbContext.Reports
                                       .Include(r => r.TimeSeriesCollection)
                                       .ThenInclude(g => g.TimeSeries)
                                       .ThenInclude(a => a.Aggregations)
                                       .Include(r => r.ReportTemplate)
                                       .Where(elt => elt.ReportId == reportId);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(queryExpand), queryExpand, null);
            }

            // GetInternalAsync runs the query and throws ReportNotFoundException when no row has
            // the id.
            return GetInternalAsync(reports, reportId, queryExpand, cancellationToken);
        }


        /// <inheritdoc />
        public async Task<ReportReference> UpdateAsync(System.Guid reportId, ReportCreationRequest request, string accountId, System.Threading.CancellationToken cancellationToken)
        {
            // The report is loaded tracked with its template and the full series graph so the
            // helpers below can remove the old template, series and aggregations through the
            // context.
            ReportDb existingReport = await dbContext.Reports
                                                     .Include(r => r.ReportTemplate)
                                                     .Include(elt => elt.TimeSeriesCollection)
                                                     .ThenInclude(g => g.TimeSeries)
                                                     .ThenInclude(a => a.Aggregations)
                                                     .FirstOrDefaultAsync(r => r.ReportId == reportId, cancellationToken);

            // An unknown id stops the update before anything is changed.
            if(existingReport == null)
            {
                // This message is formatted with the current UI culture and receives only the
                // report id.
                throw new ReportNotFoundException(StringHelper.FormatCurrentUICulture(ReportingRepositorySqlResources.ReportNotFound, reportId));
            }

            // The template is handled first; if it throws ReportTemplateNotFoundException, no
            // report field has been changed yet and nothing has been saved.
            await UpdateReportTemplateAsync(request, existingReport, cancellationToken);

            // store update reference
            // We need to know if the period has changed to compute the next publication
            bool periodChanged = existingReport.Period != request.Period;

            // Update report model
            existingReport.Name = request.Name;
            // A null description is stored as an empty string, as in SaveAsync.
            existingReport.Description = request.Description ?? string.Empty;
            existingReport.ParentId = request.ParentId;
            existingReport.Period = request.Period;
            // PeriodType is copied out of the period so ListAsync can filter on it directly.
            existingReport.PeriodType = request.Period.PeriodType;
            existingReport.PreviousPeriod = request.PreviousPeriod;
            existingReport.NextPeriod = request.NextPeriod;
            existingReport.ReportTypeId = request.ReportTypeId;
            existingReport.LanguageCode = request.LanguageCode;
            // An update always resets IsPersonal to false.
            existingReport.IsPersonal = false;
            // Each update raises the version by one, for example from 3 to 4.
            existingReport.VersionNumber++;
            existingReport.LastModifiedDate = DateTime.UtcNow;
            // The request's TimeSeriesCollection and the stored collection must both be present
            // here, otherwise this line throws NullReferenceException.
            existingReport.TimeSeriesCollection.DataBufferAfter = request.TimeSeriesCollection.DataBufferAfter;
            existingReport.TimeSeriesCollection.DataBufferBefore = request.TimeSeriesCollection.DataBufferBefore;
            existingReport.IsCompatibleV1 = request.IsCompatibleV1;
            // Replaces all stored series with those from the request, keeping the position gaps
            // for series without a data source.
            UpdateReportTimeSeriesCollection(request, existingReport);

            // The modifier is the calling account; the modification date is set again to the
            // current UTC time.
            existingReport.LastModifiedBy = accountId;
            existingReport.LastModifiedDate = DateTime.UtcNow;
            // Marks the report as updated in the context; nothing reaches the database until
            // SaveChangesAsync below.
            dbContext.Update(existingReport);

            // Update next publication if needed
            if(periodChanged)
            {
                // Runs only when the period changed, so subscriptions keep their existing next
                // publication when only other fields were edited.
                await RefreshReportSubscriptionNextPublicationAsync(reportId, request.Period, cancellationToken);
            }

            // SaveChanges
            await dbContext.SaveChangesAsync(cancellationToken);

            // The reference carries the unchanged report id.
            return new ReportReference {Id = existingReport.ReportId};
        }

        /// <inheritdoc />
        public async Task<ReportReference> CloneAsync(System.Guid reportId, string accountId, System.Threading.CancellationToken cancellationToken)
        {
            // AsNoTracking returns a detached graph, so after its keys are cleared, Add below
            // inserts it as new rows instead of changing the source report; TemplateFile is
            // included so the template content is copied too.
            ReportDb report = await dbContext.Reports.AsNoTracking()
                                             .Include(r => r.ReportTemplate).ThenInclude(t => t.TemplateFile)
                                             .Include(r => r.TimeSeriesCollection)
                                             .ThenInclude(g => g.TimeSeries)
                                             .ThenInclude(a => a.Aggregations)
                                             .FirstOrDefaultAsync(r => r.ReportId == reportId, cancellationToken);

            // Cloning an unknown id raises ReportNotFoundException.
            if(report == null)
            {
                throw new ReportNotFoundException(StringHelper.FormatCurrentUICulture(ReportingRepositorySqlResources.ReportNotFound, reportId));
            }

            DateTime modificationDate = DateTime.UtcNow;
            // The clone's name is built from a resource format string that receives the source
            // name as its argument.
            report.Name = string.Format(ReportingRepositorySqlResources.ClonedReportNamePrefix, report.Name);
            // The report key is cleared so the clone is inserted as a new row; the id returned at
            // the end is the one present after the save.
            report.ReportId = System.Guid.Empty;
            // The clone always becomes a non-personal report owned and last modified by the
            // calling account, both at the same timestamp.
            report.IsPersonal = false;
            report.CreatedBy = accountId;
            report.CreatedDate = modificationDate;
            report.LastModifiedBy = accountId;
            report.LastModifiedDate = modificationDate;

            // The uploaded template is optional; when present its keys are cleared so the template
            // and its file are inserted as copies linked to the new report.
            if(report.ReportTemplate != null)
            {
                report.ReportTemplate.ReportId = System.Guid.Empty;
                report.ReportTemplate.TemplateId = System.Guid.Empty;
            }

            // The collection, every series and every aggregation get cleared keys so the whole
            // graph is inserted; subscriptions are not loaded, so the clone starts with none.
            report.TimeSeriesCollection.CollectionId = 0;
            foreach(var timeseries in report.TimeSeriesCollection.TimeSeries)
            {
                timeseries.CollectionId = 0;
                timeseries.Id = 0;

                // Aggregations may be null on a series; their parent link is cleared so it is
                // taken from the new series they belong to.
                if(timeseries.Aggregations != null)
                {
                    foreach(var aggregation in timeseries.Aggregations)
                    {
                        aggregation.Id = 0;
                        aggregation.TimeSeriesId = null;
                    }
                }
            }

            // Adding the detached graph marks the report and all reachable entities for insertion.
            dbContext.Reports.Add(report);

            // SaveChanges
            await dbContext.SaveChangesAsync(cancellationToken);

            // Returns the new report's id, not the source id.
            return new ReportReference {Id = report.ReportId};
        }

        /// <inheritdoc />
        public async Task<ReportReference> SaveAsync(ReportCreationRequest request, string accountId, System.Threading.CancellationToken cancellationToken)
        {
            // One timestamp is used for both creation and last modification, so a new report has
            // equal dates.
            DateTime modificationDate = DateTime.UtcNow;

            // The new report gets a fresh Guid, version 1, IsPersonal false and an empty series
            // collection that the loop below fills.
            ReportDb dbReport = new ReportDb
                                {
                                    ReportId = System.Guid.NewGuid(),
                                    Name = request.Name,
                                    Description = request.Description ?? string.Empty,
                                    ParentId = request.ParentId,
                                    Period = request.Period,
                                    PeriodType = request.Period.PeriodType,
                                    PreviousPeriod = request.PreviousPeriod,
                                    NextPeriod = request.NextPeriod,
                                    ReportTypeId = request.ReportTypeId,
                                    LanguageCode = request.LanguageCode,
                                    VersionNumber = 1,
                                    IsPersonal = false,
                                    CreatedDate = modificationDate,
                                    LastModifiedDate = modificationDate,
                                    CreatedBy = accountId,
                                    LastModifiedBy = accountId,
                                    TimeSeriesCollection = new ReportTimeSeriesCollectionDb
                                                           {
                                                               DataBufferBefore = request.TimeSeriesCollection.DataBufferBefore,
                                                               DataBufferAfter = request.TimeSeriesCollection.DataBufferAfter,
                                                               TimeSeries = new Collection<ReportTimeSeriesDb>()
                                                           },
                                    IsCompatibleV1 = request.IsCompatibleV1
                                };

            // A library template id is checked for existence but only its id is stored on the
            // report; an unknown id throws ReportTemplateNotFoundException.
            if(request.LibraryTemplateId != null)
            {
                ReportTemplateLibraryDb libraryTemplateFound = await dbContext.TemplatesLibrary.AsQueryable().SingleOrDefaultAsync(r => r.TemplateLibraryId == request.LibraryTemplateId.Value, cancellationToken);

                if(libraryTemplateFound == null)
                {
                    throw new ReportTemplateNotFoundException($"The report library template '{request.LibraryTemplateId.Value}' was not found.");
                }

                dbReport.LibraryTemplateId = request.LibraryTemplateId.Value;
            }

            // An uploaded template must already exist among the attachments; its content is copied
            // into a new template entity and the attachment is removed, so each upload can be
            // attached once.
            if(request.Template?.TemplateId != null)
            {
                ReportTemplateAttachmentDb existingTemplateAttachment = await dbContext.Attachments
                                                                                       .Include(elt => elt.TemplateFile)
                                                                                       .SingleOrDefaultAsync(r => r.TemplateId == request.Template.TemplateId, cancellationToken);

                if(existingTemplateAttachment == null)
                {
                    throw new ReportTemplateNotFoundException($"The report template '{request.Template.TemplateId}' was not found in temp repository.");
                }

                dbReport.ReportTemplate = new ReportTemplateDb
                                          {
                                              TemplateId = existingTemplateAttachment.TemplateId,
                                              FileFormat = existingTemplateAttachment.FileFormat,
                                              DataInLine = request.Template?.DataInLine == true,
                                              FileName = existingTemplateAttachment.FileName,
                                              ByteCount = existingTemplateAttachment.ByteCount,
                                              TemplateFile = new ReportTemplateFileDb {Content = existingTemplateAttachment.TemplateFile.Content}
                                          };
                dbContext.Remove(existingTemplateAttachment);
            }

            // Series without a data source id are not stored but still use a position: for three
            // requested series where the second has none, the stored positions are 0 and 2.
            int previousPosition = 0;
            foreach(var ts in request.TimeSeriesCollection.TimeSeries)
            {
                if(string.IsNullOrEmpty(ts.DataSource?.Id))
                {
                    previousPosition++;
                    continue;
                }

                ReportTimeSeriesDb reportTSDb = new ReportTimeSeriesDb
                                                {
                                                    Position = previousPosition,
                                                    IncludeDate = ts.IncludeDate,
                                                    IncludeDataComment = ts.IncludeDataComment,
                                                    DisplayValueType = ts.DisplayValueType,
                                                    IncludeDataValidity = ts.IncludeDataValidity,
                                                    IncludeDataQuality = ts.IncludeDataQuality,
                                                    IncludePreviousData = ts.IncludePreviousData,
                                                    IncludeNextData = ts.IncludeNextData,
                                                    IncludeTimeSeriesInfos = ts.IncludeTimeSeriesInfos,
                                                    DataSource = ts.DataSource,
                                                    Aggregations = new List<ReportTimeSeriesAggregationDb>()
                                                };

                int position = 0;
                // Aggregation positions restart at 0 for each series and have no gaps.
                foreach(ReportTimeSeriesAggregationCreationRequest agg in ts.Aggregations)
                {
                    // MaximumGap is parsed with TimeSpan.Parse, so "01:30:00" becomes 90 minutes
                    // and a string it cannot parse throws FormatException before anything is
                    // saved.
                    var aggregation = new ReportTimeSeriesAggregationDb
                                      {
                                          Position = position,
                                          AggregationMethod = agg.AggregationMethod,
                                          IncludeDate = agg.IncludeDate,
                                          MaximumGap = TimeSpan.Parse(agg.MaximumGap),
                                          Period = agg.AggregationPeriod
                                      };
                    reportTSDb.Aggregations.Add(aggregation);
                    position++;
                }

                dbReport.TimeSeriesCollection.TimeSeries.Add(reportTSDb);
                previousPosition++;
            }

            // Adding the root report also adds the collection, series, aggregations and template
            // reachable from it.
            await dbContext.AddAsync(dbReport, cancellationToken);

            // SaveChanges
            await dbContext.SaveChangesAsync(cancellationToken);

            return new ReportReference {Id = dbReport.ReportId};
        }


        /// <summary>
        /// Picks the default output format from the effective template: the PNG and the two other
        /// spreadsheet template formats map to their report equivalents, while a null template or
        /// any other format gives ReportFileFormat.Excel.
        /// </summary>
        private static ReportFileFormat GetDefaultGenerationFormat(ReportTemplateAttachment reportTemplate)
        {
            return reportTemplate?.FileFormat switch
                   {
                       ReportTemplateFormat.Png => ReportFileFormat.Png,
                       ReportTemplateFormat.ExcelLegacy => ReportFileFormat.ExcelLegacy,
                       ReportTemplateFormat.ExcelOnline => ReportFileFormat.ExcelOnline,
                       _ => ReportFileFormat.Excel
                   };
        }

        /// <summary>
        /// Template formats for which all three spreadsheet output formats are offered by
        /// GetSupportedFormat.
        /// </summary>
        private static readonly HashSet<ReportTemplateFormat> ExcelFormats = new HashSet<ReportTemplateFormat>(new[] {ReportTemplateFormat.Excel, ReportTemplateFormat.ExcelOnline, ReportTemplateFormat.ExcelLegacy});

        /// <summary>
        /// Yields the output formats the effective template allows, with the two JSON formats
        /// always last: a null template gives six formats, a spreadsheet template five, a PNG
        /// template three and any other format only the two JSON ones.
        /// </summary>
        private static IEnumerable<ReportFileFormat> GetSupportedFormat(ReportTemplateAttachment template)
        {
            if((template == null) || ExcelFormats.Contains(template.FileFormat))
            {
                yield return ReportFileFormat.Excel;
                yield return ReportFileFormat.ExcelOnline;
                yield return ReportFileFormat.ExcelLegacy;
            }

            if((template == null) || (template.FileFormat == ReportTemplateFormat.Png))
            {
                yield return ReportFileFormat.Png;
            }

            yield return ReportFileFormat.Json;
            yield return ReportFileFormat.JsonCompressed;
        }

        /// <summary>
        /// Removes every stored series and its aggregations through the context, then builds new
        /// series from the request with the same position rules as SaveAsync; the deletions and
        /// insertions run when UpdateAsync saves.
        /// </summary>
        private void UpdateReportTimeSeriesCollection(ReportCreationRequest request, ReportDb existingReport)
        {
            // Delete all the existing TimeSeries
            foreach(var existingReportTimeSery in existingReport.TimeSeriesCollection.TimeSeries)
            {
                // Aggregations are removed first, and only when the list is present and not empty.
                if((existingReportTimeSery.Aggregations != null) && (existingReportTimeSery.Aggregations.Count > 0))
                {
                    dbContext.RemoveRange(existingReportTimeSery.Aggregations);
                }

                dbContext.Remove(existingReportTimeSery);
            }

            // This position has to be updated manually because if we do not have a data source, we will ignore
            // some timeseries
            int position = 0;
            // A series without a data source id is skipped but still advances the position, so the
            // gap can be restored by TranslateReport.
            foreach(ReportTimeSeriesCreationRequest ts in request.TimeSeriesCollection.TimeSeries)
            {
                if(string.IsNullOrEmpty(ts.DataSource?.Id))
                {
                    position++;
                    continue;
                }

                ReportTimeSeriesDb reportTSDb = new ReportTimeSeriesDb
                                                {
                                                    Position = position,
                                                    IncludeDate = ts.IncludeDate,
                                                    IncludeDataComment = ts.IncludeDataComment,
                                                    DisplayValueType = ts.DisplayValueType,
                                                    IncludeDataValidity = ts.IncludeDataValidity,
                                                    IncludeDataQuality = ts.IncludeDataQuality,
                                                    IncludePreviousData = ts.IncludePreviousData,
                                                    IncludeNextData = ts.IncludeNextData,
                                                    IncludeTimeSeriesInfos = ts.IncludeTimeSeriesInfos,
                                                    DataSource = ts.DataSource,
                                                    Aggregations = new List<ReportTimeSeriesAggregationDb>()
                                                };

                // Aggregation positions are numbered from 0 in request order for each series.
                int aggregationIndex = 0;
                foreach(ReportTimeSeriesAggregationCreationRequest agg in ts.Aggregations)
                {
                    // The MaximumGap text must be readable by TimeSpan.Parse; otherwise
                    // FormatException ends the update before it is saved.
                    var aggregation = new ReportTimeSeriesAggregationDb
                                      {
                                          Position = aggregationIndex,
                                          AggregationMethod = agg.AggregationMethod,
                                          IncludeDate = agg.IncludeDate,
                                          MaximumGap = TimeSpan.Parse(agg.MaximumGap),
                                          Period = agg.AggregationPeriod
                                      };
                    reportTSDb.Aggregations.Add(aggregation);
                    aggregationIndex++;
                }

                // New series are added to the tracked collection so they are inserted when the
                // context is saved.
                existingReport.TimeSeriesCollection.TimeSeries.Add(reportTSDb);
                position++;
            }
        }

        /// <summary>
        /// Brings the uploaded template and the library template id in line with the request; it
        /// only changes tracked entities and leaves saving to UpdateAsync.
        /// </summary>
        private async Task UpdateReportTemplateAsync(ReportCreationRequest request, ReportDb existingReport, CancellationToken cancellationToken)
        {
            // We remove old associated ReportTemplate if we have one.
            // We also remove it if we have a different template as upload
            if((existingReport.ReportTemplate != null) && ((request.Template == null) || (existingReport.ReportTemplate.TemplateId != request.Template.TemplateId)))
            {
                // The old template is removed from the context and detached from the report, so
                // the next block sees no template and can store the requested one.
                dbContext.Remove(existingReport.ReportTemplate);
                existingReport.ReportTemplate = null;
            }

            // If we have an upload template that is not set in the database, we store it
            if((request.Template != null) && (existingReport.ReportTemplate == null))
            {
                // A new or replaced template must come from the attachments; if the request's
                // template id is the one already stored, this lookup is skipped.
                ReportTemplateAttachmentDb existingTemplateAttachment = await dbContext.Attachments
                                                                                       .Include(elt => elt.TemplateFile)
                                                                                       .SingleOrDefaultAsync(r => r.TemplateId == request.Template.TemplateId, cancellationToken);

                if(existingTemplateAttachment == null)
                {
                    // An unknown attachment raises ReportTemplateNotFoundException, and
                    // UpdateAsync stops before changing any report field.
                    throw new ReportTemplateNotFoundException($"The report template '{request.Template.TemplateId}' was not found in temp repository.");
                }

                existingReport.ReportTemplate = new ReportTemplateDb
                                                {
                                                    TemplateId = existingTemplateAttachment.TemplateId,
                                                    FileFormat = existingTemplateAttachment.FileFormat,
                                                    DataInLine = request.Template?.DataInLine == true,
                                                    FileName = existingTemplateAttachment.FileName,
                                                    ByteCount = existingTemplateAttachment.ByteCount,
                                                    TemplateFile = new ReportTemplateFileDb {Content = existingTemplateAttachment.TemplateFile.Content}
                                                };

                // The copied template is added and the attachment removed, so the upload is
                // consumed by this report.
                dbContext.Add(existingReport.ReportTemplate);
                dbContext.Remove(existingTemplateAttachment);
            }

            // If the report was using a library template; we remove it from ReportDb
            if(existingReport.LibraryTemplateId != null)
            {
                // Any library template id that differs from the request, including a null one in
                // the request, is cleared.
                if(existingReport.LibraryTemplateId != request.LibraryTemplateId)
                {
                    existingReport.LibraryTemplateId = null;
                }
            }

            // We update ReportDb if needed
            if(request.LibraryTemplateId != null)
            {
                // A library id already equal to the request is kept without a lookup; a new one
                // must exist. For example, stored id A with requested id B is cleared above, then
                // B is checked and set here.
                if(existingReport.LibraryTemplateId == null)
                {
                    ReportTemplateLibraryDb libraryTemplateFound = await dbContext.TemplatesLibrary.AsQueryable().SingleOrDefaultAsync(r => r.TemplateLibraryId == request.LibraryTemplateId.Value, cancellationToken);

                    if(libraryTemplateFound == null)
                    {
                        throw new ReportTemplateNotFoundException($"The report library template '{request.LibraryTemplateId.Value}' was not found.");
                    }

                    existingReport.LibraryTemplateId = request.LibraryTemplateId.Value;
                }
            }

            // When the stored template was kept because its id matches, only its DataInLine flag
            // is brought in line with the request.
            if(existingReport.ReportTemplate != null && request.Template != null && existingReport.ReportTemplate.DataInLine != request.Template.DataInLine)
            {
                existingReport.ReportTemplate.DataInLine = request.Template.DataInLine;
            }
        }

        /// <summary>
        /// Maps a stored report to the Report model; with a library template id it runs one more
        /// query, so listing a page can run one extra query for each report.
        /// </summary>
        private async Task<Report> TranslateReport(ReportDb reportDb, ReportQueryExpandType queryExpand, CancellationToken cancellationToken)
        {
            ReportTemplate rt = null;
            // The uploaded template is described by its metadata only; its file content is not
            // copied into the model.
            if(reportDb.ReportTemplate != null)
            {
                rt = new ReportTemplate
                     {
                         TemplateId = reportDb.ReportTemplate.TemplateId,
                         ByteCount = reportDb.ReportTemplate.ByteCount,
                         FileName = reportDb.ReportTemplate.FileName,
                         DataInLine = reportDb.ReportTemplate.DataInLine,
                         FileFormat = reportDb.ReportTemplate.FileFormat
                     };
            }

            ReportTemplateLibrary rtl = null;
            // The library template is loaded with its category because the category fields are
            // copied below.
            if(reportDb.LibraryTemplateId != null)
            {
                ReportTemplateLibraryDb libraryReportTemplateDb = await dbContext.TemplatesLibrary.Include(elt => elt.Category)
                                                                                 .FirstOrDefaultAsync(elt => elt.TemplateLibraryId == reportDb.LibraryTemplateId, cancellationToken);

                rtl = new ReportTemplateLibrary
                      {
                          TemplateId = libraryReportTemplateDb.TemplateLibraryId,
                          Description = libraryReportTemplateDb.Description,
                          Name = libraryReportTemplateDb.Name,
                          Category = new ReportTemplateLibraryCategory
                                     {
                                         CategoryId = libraryReportTemplateDb.Category.CategoryId,
                                         Name = libraryReportTemplateDb.Category.Name,
                                         Description = libraryReportTemplateDb.Category.Description,
                                     },
                          Template = new ReportTemplate()
                                     {
                                         FileFormat = libraryReportTemplateDb.FileFormat,
                                         DataInLine = libraryReportTemplateDb.DataInLine,
                                         FileName = libraryReportTemplateDb.FileName,
                                         TemplateId = libraryReportTemplateDb.TemplateLibraryId,
                                         ByteCount = libraryReportTemplateDb.ByteCount,
                                     },
                      };
            }

            // An uploaded template takes precedence over a library template when choosing the
            // supported and default formats; with neither, the formats for a null template are
            // used.
            var currentReportTemplate = rt ?? rtl?.Template;
            var report = new Report
                         {
                             Id = reportDb.ReportId,
                             Name = reportDb.Name,
                             Description = reportDb.Description,
                             ParentId = reportDb.ParentId,
                             Period = reportDb.Period,
                             PreviousPeriod = reportDb.PreviousPeriod,
                             NextPeriod = reportDb.NextPeriod,
                             ReportType = GetReportType(reportDb),
                             LanguageCode = reportDb.LanguageCode,
                             CreatedBy = reportDb.CreatedBy,
                             CreatedDate = reportDb.CreatedDate,
                             LastModifiedBy = reportDb.LastModifiedBy,
                             LastModifiedDate = reportDb.LastModifiedDate,
                             TimeSeriesCollection = new ReportTimeSeriesCollection(),
                             IsPersonal = reportDb.IsPersonal,
                             VersionNumber = reportDb.VersionNumber,
                             IsCompatibleV1 = reportDb.IsCompatibleV1,
                             SupportedFormats = GetSupportedFormat(currentReportTemplate).ToArray(),
                             DefaultGenerationFormat = GetDefaultGenerationFormat(currentReportTemplate)
                         };

            // Template details are exposed only for the All expand type, although the format
            // fields above are filled in both modes.
            if(queryExpand == ReportQueryExpandType.All)
            {
                report.Template = rt;
                report.TemplateLibrary = rtl;
            }

            // With None, or without a stored collection, the report is returned with an empty
            // time-series collection.
            if((reportDb.TimeSeriesCollection == null) || (queryExpand == ReportQueryExpandType.None))
            {
                return report;
            }

            report.TimeSeriesCollection.DataBufferAfter = reportDb.TimeSeriesCollection.DataBufferAfter;
            report.TimeSeriesCollection.DataBufferBefore = reportDb.TimeSeriesCollection.DataBufferBefore;

            // Starting from -1 lets a first series at position 0 add no placeholder; stored
            // positions 0 and 2 give 2 - 0 = 2 at position 2, so one empty entry is added at
            // position 1, and a first series at position 2 adds empty entries at 0 and 1.
            var previousPosition = -1;
            var allTimeSeries = new List<ReportTimeSeries>();
            foreach(ReportTimeSeriesDb reportTSDb in reportDb.TimeSeriesCollection.TimeSeries.OrderBy(elt => elt.Position))
            {
                var emptyTsCount = reportTSDb.Position - previousPosition;
                for(int index = 1; index < emptyTsCount; index++)
                {
                    allTimeSeries.Add(new ReportTimeSeries {Position = (previousPosition + index), DataSource = null});
                }

                // Aggregations are mapped with MaximumGap turned back into text by
                // TimeSpan.ToString and sorted by position; slots after the last stored series are
                // not recreated, because nothing stores them.
                var timeseries = new ReportTimeSeries
                                 {
                                     Position = reportTSDb.Position,
                                     DataSource = reportTSDb.DataSource,
                                     IncludeDate = reportTSDb.IncludeDate,
                                     IncludeDataComment = reportTSDb.IncludeDataComment,
                                     IncludeDataQuality = reportTSDb.IncludeDataQuality,
                                     DisplayValueType = reportTSDb.DisplayValueType,
                                     IncludeDataValidity = reportTSDb.IncludeDataValidity,
                                     IncludeNextData = reportTSDb.IncludeNextData,
                                     IncludePreviousData = reportTSDb.IncludePreviousData,
                                     IncludeTimeSeriesInfos = reportTSDb.IncludeTimeSeriesInfos,
                                     Aggregations = reportTSDb.Aggregations
                                                              .Select(agg => new ReportTimeSeriesAggregation
                                                                             {
                                                                                 IncludeDate = agg.IncludeDate,
                                                                                 AggregationPeriod = agg.Period,
                                                                                 AggregationMethod = agg.AggregationMethod,
                                                                                 MaximumGap = agg.MaximumGap.ToString(),
                                                                                 Position = agg.Position
                                                                             })
                                                              .OrderBy(item => item.Position)
                                                              .ToArray()
                                 };
                // The last stored position becomes the base for the gap count of the next series.
                allTimeSeries.Add(timeseries);
                previousPosition = timeseries.Position;

                // When using an IList in WebAPI, we have a
                // Could not create an instance of type 'System.Collections.Generic.IList'1[Lordetro.Em2s.Application.Services.v1.Reporting.ReportTimeSeries]'.Type is an interface or abstract class and cannot be instantiated.
                // That breaks the federation not able to deserialize by default any JSON code using an abstract type when no resolver is declared
                report.TimeSeriesCollection.TimeSeries = allTimeSeries;
            }

            // Assigned again after the loop so a collection without any series still ends with an
            // empty list.
            report.TimeSeriesCollection.TimeSeries = allTimeSeries;

            return report;
        }

        /// <summary>
        /// SingleOrDefaultAsync throws InvalidOperationException if the query returns more than one
        /// row, and a missing row becomes ReportNotFoundException.
        /// </summary>
        private async Task<Report> GetInternalAsync(IQueryable<ReportDb> reports, System.Guid reportId, ReportQueryExpandType queryExpand, CancellationToken cancellationToken)
        {
            ReportDb reportDb = await reports.SingleOrDefaultAsync(cancellationToken);

            if(reportDb == null)
            {
                throw new ReportNotFoundException($"The report '{reportId}' was not found in database");
            }

            return await TranslateReport(reportDb, queryExpand, cancellationToken);
        }

        /// <summary>
        /// The page is loaded into memory first, then each report is translated in turn; the awaits
        /// run one after another because TranslateReport can query the same context.
        /// </summary>
        private async Task<ICollection<Report>> ListInternalAsync(IQueryable<ReportDb> reports, ReportQueryExpandType queryExpand, CancellationToken cancellationToken)
        {
            // Null entries are skipped before translation, so the result may hold fewer items than
            // the loaded list.
            List<ReportDb> reportsDb = await reports.ToListAsync(cancellationToken);
            var result = new List<Report>();
            foreach(ReportDb reportDb in reportsDb.Where(reportDb => reportDb != null))
            {
                var report = await TranslateReport(reportDb, queryExpand, cancellationToken);

                result.Add(report);
            }

            return result;
        }


        /// <summary>
        /// Resolves the report type from the service's list with a case-insensitive id match; a
        /// null report, an empty id or an id the service does not know gives null.
        /// </summary>
        private IReportType GetReportType(ReportDb report)
        {
            if(string.IsNullOrEmpty(report?.ReportTypeId))
            {
                return null;
            }

            return reportTypeService.GetReportTypes().FirstOrDefault(t => t.Id.Equals(report.ReportTypeId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Update the NextPublication set for all SubscriptionReport associated to the report with the id reportId
        /// and having no period of their own, with the current UTC time.
        /// </summary>
        /// <param name="reportId">The report id</param>
        /// <param name="period">The report period</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task RefreshReportSubscriptionNextPublicationAsync(System.Guid reportId, ReportPeriod period, CancellationToken cancellationToken)
        {
            // The query is tracked, so the next publication set below is stored by the
            // SaveChangesAsync in UpdateAsync and not by this method.
            var reportSubscriptions = dbContext.ReportSubscriptions
                                               .AsQueryable()
                                               .Where(s => s.ReportId == reportId && s.Period == null);

            // The next occurrence is computed once from the current UTC time in the time service's
            // time zone, so every matching subscription gets the same value.
            var recurringPeriod = period.ToRecurringPeriod();
            DateTime next = recurringPeriod.GetNext(timeService.GetCurrentUtcTime(), timeService.TimeZone);
            // Subscriptions are streamed one by one from the query, and the cancellation token
            // stops the enumeration.
            await foreach(ReportSubscriptionDb subscription in reportSubscriptions.AsAsyncEnumerable().WithCancellation(cancellationToken))
            {
                subscription.NextPublication = next;
            }
        }

        /// <summary>
        /// Shared by every method; entities it tracks are what the save calls write.
        /// </summary>
        private readonly ReportDbContext dbContext;
        /// <summary>
        /// Supplies the current time and time zone used to compute the next subscription
        /// publication.
        /// </summary>
        private readonly ITimeService timeService;
        /// <summary>
        /// Supplies the list of report types that GetReportType searches.
        /// </summary>
        private readonly IReportTypeService reportTypeService;
    }
}
