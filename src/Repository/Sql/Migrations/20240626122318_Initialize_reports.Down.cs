/*
 * Rolls the reporting database back by dropping fifteen tables from the em2s schema, one call per
 * table, in the fixed sequence EF Core runs when this migration is reverted.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Migrations
{
    /// <inheritdoc />
    public partial class Initializereports : Migration
    {

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each drop removes the table and all its rows, so reverting this migration discards
            // stored report data for good.
            migrationBuilder.DropTable(
                name: "DynamicReportTemplate",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportAttachmentFile",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportLog",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportSubscription",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportTemplateFile",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportTemplateLibrary",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportTimeSeriesAggregation",
                schema: "em2s");

            // Drops run in the listed order; a table still referenced by a foreign key from a
            // table not yet dropped cannot be removed, so reorder these calls with care.
            migrationBuilder.DropTable(
                name: "DynamicReport",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportAttachment",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportTemplate",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportTemplateLibraryCategory",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportTemplateLibraryFile",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportTimeSeriesInstance",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "ReportInstance",
                schema: "em2s");

            // ReportTimeSeriesCollection is dropped last, after both time-series tables above it
            // are gone.
            migrationBuilder.DropTable(
                name: "ReportTimeSeriesCollection",
                schema: "em2s");
        }
    }
}
