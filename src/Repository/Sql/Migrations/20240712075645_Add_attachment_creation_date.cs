/*
 * Adds a required creation_date timestamp to em2s.ReportAttachment on upgrade and removes it on
 * downgrade.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Migrations
{
    /// <inheritdoc />
    public partial class Add_attachment_creation_date : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The CURRENT_DATE default fills existing rows so NOT NULL holds; because it is a
            // date, the timestamps it gives fall at midnight.
            migrationBuilder.AddColumn<DateTime>(
                name: "creation_date",
                schema: "em2s",
                table: "ReportAttachment",
                type: "timestamp with time zone",
                nullable: false,
                defaultValueSql: "CURRENT_DATE");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards all stored creation dates; a later Up refills the rows
            // with that day's date.
            migrationBuilder.DropColumn(
                name: "creation_date",
                schema: "em2s",
                table: "ReportAttachment");
        }
    }
}
