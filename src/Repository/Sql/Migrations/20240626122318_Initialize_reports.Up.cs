/*
 * Builds the reporting store in PostgreSQL through Entity Framework Core's migration builder. It
 * ensures the em2s schema, creates fifteen tables in it, then adds eight secondary indexes. Tables
 * are created in dependency order, so every table a foreign key points at already exists when the
 * dependent table and its constraint are added. Every foreign key cascades on delete, so removing
 * a parent row removes dependent rows down the chain. For example, deleting a time series
 * collection removes its report instances, and these remove their subscriptions, templates and
 * template files.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using NetTopologySuite.Geometries;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Migrations
{
    /// <inheritdoc />
    public partial class Initializereports : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The schema must exist before any table is placed in it, and every table below names
            // em2s, so this runs first. If the schema is already there, it is left as is.
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // Has no foreign keys of its own, so it can be created early. It is the principal for
            // DynamicReportTemplate, which is created further down.
            migrationBuilder.CreateTable(
                name: "DynamicReport",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    name = table.Column<string>(type: "text", nullable: true),
                    description = table.Column<string>(type: "text", nullable: true),
                    hierarchy_node_id = table.Column<Guid>(type: "uuid", nullable: false),
                    entity_type = table.Column<string>(type: "text", nullable: true),
                    last_modified_by = table.Column<string>(type: "text", nullable: true),
                    last_modified_date = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // The uuid id is a plain column with no value generation, so the application
                    // must supply it on insert.
                    table.PrimaryKey("pk_dynamic_report", x => x.id);
                });

            // Holds attachment metadata (file name, size, format) apart from the bytes, which go
            // in ReportAttachmentFile under the same template_id.
            migrationBuilder.CreateTable(
                name: "ReportAttachment",
                schema: "em2s",
                columns: table => new
                {
                    template_id = table.Column<Guid>(type: "uuid", nullable: false),
                    file_name = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    byte_count = table.Column<int>(type: "integer", nullable: false),
                    file_format = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The key is also the target of ReportAttachmentFile's foreign key. That is
                    // why this table is created before that one.
                    table.PrimaryKey("pk_report_attachment", x => x.template_id);
                });

            // Has no foreign key, so rows can be written for any report_id and are not removed
            // when other report rows are deleted. The three bigint timing columns hold 64-bit
            // counts, not timestamps.
            migrationBuilder.CreateTable(
                name: "ReportLog",
                schema: "em2s",
                columns: table => new
                {
                    report_id = table.Column<Guid>(type: "uuid", nullable: false),
                    time_start = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    format = table.Column<string>(type: "text", nullable: true),
                    time_end = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    time_data_retrieval = table.Column<long>(type: "bigint", nullable: false),
                    time_processing = table.Column<long>(type: "bigint", nullable: false),
                    time_rendering = table.Column<long>(type: "bigint", nullable: false),
                    status = table.Column<int>(type: "integer", nullable: false),
                    byte_count = table.Column<int>(type: "integer", nullable: false),
                    row_count = table.Column<int>(type: "integer", nullable: false),
                    json_parameters = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The composite key allows many log rows per report but only one per start
                    // time. A second insert with the same report_id and the same time_start is
                    // rejected.
                    table.PrimaryKey("pk_report_log", x => new { x.report_id, x.time_start });
                });

            // A principal for ReportTemplateLibrary. Its name column gets a unique index at the
            // end of Up.
            migrationBuilder.CreateTable(
                name: "ReportTemplateLibraryCategory",
                schema: "em2s",
                columns: table => new
                {
                    category_id = table.Column<Guid>(type: "uuid", nullable: false),
                    name = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    description = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    // category_id is a uuid with no generator, so callers supply it.
                    table.PrimaryKey("pk_report_template_library_category", x => x.category_id);
                });

            // Stores library template bytes by template_id. ReportTemplateLibrary points here
            // through template_file_template_id instead of sharing this key.
            migrationBuilder.CreateTable(
                name: "ReportTemplateLibraryFile",
                schema: "em2s",
                columns: table => new
                {
                    template_id = table.Column<Guid>(type: "uuid", nullable: false),
                    content = table.Column<byte[]>(type: "bytea", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a row here cascades to every ReportTemplateLibrary row whose
                    // template_file_template_id matches it.
                    table.PrimaryKey("pk_report_template_library_file", x => x.template_id);
                });

            // Groups time series settings. The two data buffer integers are required, so an insert
            // must give a value for each, zero included.
            migrationBuilder.CreateTable(
                name: "ReportTimeSeriesCollection",
                schema: "em2s",
                columns: table => new
                {
                    collection_id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    data_buffer_after = table.Column<int>(type: "integer", nullable: false),
                    data_buffer_before = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // collection_id is the key that both ReportInstance and
                    // ReportTimeSeriesInstance reference. Both of those tables are created after
                    // this one for that reason.
                    table.PrimaryKey("pk_report_time_series_collection", x => x.collection_id);
                });

            // The first dependent table. It is placed after DynamicReport because its constraint
            // needs that principal.
            migrationBuilder.CreateTable(
                name: "DynamicReportTemplate",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    content = table.Column<byte[]>(type: "bytea", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is also the foreign key. That makes this a one-to-one
                    // extension of DynamicReport, with at most one content row per report, and the
                    // row can only exist once the report row does.
                    table.PrimaryKey("pk_dynamic_report_template", x => x.id);
                    // With cascade, deleting a DynamicReport row also deletes its template
                    // content, so no content row is left without a report.
                    table.ForeignKey(
                        name: "fk_dynamic_report_template_dynamic_report_id",
                        column: x => x.id,
                        principalSchema: "em2s",
                        principalTable: "DynamicReport",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds the attachment bytes in a one-to-one side table, so reading ReportAttachment
            // metadata does not pull the bytea column.
            migrationBuilder.CreateTable(
                name: "ReportAttachmentFile",
                schema: "em2s",
                columns: table => new
                {
                    template_id = table.Column<Guid>(type: "uuid", nullable: false),
                    content = table.Column<byte[]>(type: "bytea", nullable: false)
                },
                constraints: table =>
                {
                    // template_id serves as both key and reference. Inserting a file row before
                    // its ReportAttachment row fails the foreign key check.
                    table.PrimaryKey("pk_report_attachment_file", x => x.template_id);
                    // Cascade ties the file's lifetime to its attachment metadata row.
                    table.ForeignKey(
                        name: "fk_report_attachment_file_report_attachment_template_id",
                        column: x => x.template_id,
                        principalSchema: "em2s",
                        principalTable: "ReportAttachment",
                        principalColumn: "template_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Depends on two principals, the category and the library file, so it comes after
            // both. Both of its foreign key columns are non-null, so every entry must have a
            // category and a file.
            migrationBuilder.CreateTable(
                name: "ReportTemplateLibrary",
                schema: "em2s",
                columns: table => new
                {
                    template_library_id = table.Column<Guid>(type: "uuid", nullable: false),
                    name = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    description = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    file_name = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    byte_count = table.Column<int>(type: "integer", nullable: false),
                    data_in_line = table.Column<bool>(type: "boolean", nullable: false),
                    file_format = table.Column<int>(type: "integer", nullable: false),
                    template_file_template_id = table.Column<Guid>(type: "uuid", nullable: false),
                    category_id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // template_library_id is independent of template_file_template_id. The entry
                    // and its file keep separate identities.
                    table.PrimaryKey("pk_report_template_library", x => x.template_library_id);
                    // Deleting a category deletes every library template in it. An entry cannot be
                    // moved out first by setting category_id to null, since the column is
                    // required.
                    table.ForeignKey(
                        name: "fk_report_template_library_report_template_library_category_categor",
                        column: x => x.category_id,
                        principalSchema: "em2s",
                        principalTable: "ReportTemplateLibraryCategory",
                        principalColumn: "category_id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting the library file row also deletes each library entry referring to
                    // it. Several entries could point at the same file, because the index on this
                    // column is not unique.
                    table.ForeignKey(
                        name: "fk_report_template_library_report_template_library_file_template_fil",
                        column: x => x.template_file_template_id,
                        principalSchema: "em2s",
                        principalTable: "ReportTemplateLibraryFile",
                        principalColumn: "template_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The central report definition. It is created before ReportSubscription and
            // ReportTemplate, which reference it. period_type maps a byte to smallint, because
            // PostgreSQL has no one-byte integer type. is_compatible_v1 is a nullable boolean, so
            // it can hold true, false or no value.
            migrationBuilder.CreateTable(
                name: "ReportInstance",
                schema: "em2s",
                columns: table => new
                {
                    report_id = table.Column<Guid>(type: "uuid", nullable: false),
                    name = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    description = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    period = table.Column<string>(type: "text", nullable: false),
                    period_type = table.Column<byte>(type: "smallint", nullable: false),
                    previous_period = table.Column<int>(type: "integer", nullable: true),
                    next_period = table.Column<int>(type: "integer", nullable: true),
                    report_type_id = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    language_code = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    is_personal = table.Column<bool>(type: "boolean", nullable: false),
                    parent_id = table.Column<Guid>(type: "uuid", nullable: false),
                    library_template_id = table.Column<Guid>(type: "uuid", nullable: true),
                    time_series_collection_collection_id = table.Column<int>(type: "integer", nullable: false),
                    created_by = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: false),
                    created_date = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    last_modified_by = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: false),
                    last_modified_date = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    version_number = table.Column<int>(type: "integer", nullable: false),
                    is_compatible_v1 = table.Column<bool>(type: "boolean", nullable: true)
                },
                constraints: table =>
                {
                    // report_id is a caller-supplied uuid. It is the key that subscriptions and
                    // templates use to find their report.
                    table.PrimaryKey("pk_report_instance", x => x.report_id);
                    // time_series_collection_collection_id is non-null, so each report instance
                    // needs a collection row to exist first. With cascade, deleting that
                    // collection removes the report and, through the cascades further down, its
                    // subscriptions, template and template file.
                    table.ForeignKey(
                        name: "fk_report_instance_report_time_series_collection_time_series_collect",
                        column: x => x.time_series_collection_collection_id,
                        principalSchema: "em2s",
                        principalTable: "ReportTimeSeriesCollection",
                        principalColumn: "collection_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row is one time series within a collection. position is a plain required
            // integer, and no index or unique rule is set on it here.
            migrationBuilder.CreateTable(
                name: "ReportTimeSeriesInstance",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    collection_id = table.Column<int>(type: "integer", nullable: false),
                    position = table.Column<int>(type: "integer", nullable: false),
                    include_date = table.Column<bool>(type: "boolean", nullable: false),
                    display_value_type = table.Column<int>(type: "integer", nullable: false),
                    include_data_comment = table.Column<bool>(type: "boolean", nullable: false),
                    include_data_validity = table.Column<bool>(type: "boolean", nullable: false),
                    include_data_quality = table.Column<bool>(type: "boolean", nullable: false),
                    include_previous_data = table.Column<bool>(type: "boolean", nullable: false),
                    include_next_data = table.Column<bool>(type: "boolean", nullable: false),
                    include_time_series_infos = table.Column<bool>(type: "boolean", nullable: false),
                    data_source = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The identity-by-default key lets the database number rows when an insert
                    // leaves id out, while still accepting an explicit id.
                    table.PrimaryKey("pk_report_time_series_instance", x => x.id);
                    // Deleting a collection removes its time series instances, and through them
                    // their aggregations. This happens alongside the report instances removed by
                    // the other cascade on the same collection.
                    table.ForeignKey(
                        name: "fk_report_time_series_instance_report_time_series_collection_time_se",
                        column: x => x.collection_id,
                        principalSchema: "em2s",
                        principalTable: "ReportTimeSeriesCollection",
                        principalColumn: "collection_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The uuid id is the key, not report_id, so a single report can have any number of
            // subscriptions. next_publication is required while last_publication may be null, for
            // a subscription that has not been published yet.
            migrationBuilder.CreateTable(
                name: "ReportSubscription",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    report_id = table.Column<Guid>(type: "uuid", nullable: false),
                    subscriber = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: false),
                    period = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    file_format = table.Column<string>(type: "text", nullable: false),
                    data_filter_id = table.Column<string>(type: "text", nullable: true),
                    publishing_channel_type = table.Column<string>(type: "text", nullable: true),
                    publishing_channel = table.Column<string>(type: "text", nullable: true),
                    last_publication = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    next_publication = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // id is supplied by the caller. The index on report_id, created later, serves
                    // lookups by report.
                    table.PrimaryKey("pk_report_subscription", x => x.id);
                    // Subscriptions cannot outlive their report instance. Deleting the instance
                    // deletes them all.
                    table.ForeignKey(
                        name: "fk_report_subscription_report_instance_report_id",
                        column: x => x.report_id,
                        principalSchema: "em2s",
                        principalTable: "ReportInstance",
                        principalColumn: "report_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // file_format is text here, whereas ReportAttachment and ReportTemplateLibrary store
            // file_format as integer. Code that reads these columns must handle each
            // representation.
            migrationBuilder.CreateTable(
                name: "ReportTemplate",
                schema: "em2s",
                columns: table => new
                {
                    template_id = table.Column<Guid>(type: "uuid", nullable: false),
                    file_name = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    byte_count = table.Column<int>(type: "integer", nullable: false),
                    data_in_line = table.Column<bool>(type: "boolean", nullable: false),
                    file_format = table.Column<string>(type: "text", nullable: false),
                    report_id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // The template has its own key, template_id. ReportTemplateFile keys its
                    // content row on this value.
                    table.PrimaryKey("pk_report_template", x => x.template_id);
                    // Together with the unique index on report_id added below, this foreign key
                    // makes the link one-to-one. Each report instance has at most one template,
                    // and that template goes away with the report.
                    table.ForeignKey(
                        name: "fk_report_template_report_instance_report_id",
                        column: x => x.report_id,
                        principalSchema: "em2s",
                        principalTable: "ReportInstance",
                        principalColumn: "report_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // An aggregation of a time series. maximum_gap maps TimeSpan to PostgreSQL interval.
            // time_series_id is nullable, so a row can exist without any time series instance.
            migrationBuilder.CreateTable(
                name: "ReportTimeSeriesAggregation",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    position = table.Column<int>(type: "integer", nullable: false),
                    aggregation_method = table.Column<int>(type: "integer", nullable: false),
                    maximum_gap = table.Column<TimeSpan>(type: "interval", nullable: false),
                    include_date = table.Column<bool>(type: "boolean", nullable: false),
                    period = table.Column<string>(type: "text", nullable: false),
                    time_series_id = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    // Like the other integer keys, id is an identity-by-default column.
                    table.PrimaryKey("pk_report_time_series_aggregation", x => x.id);
                    // Cascade removes only aggregations whose time_series_id matches the deleted
                    // instance. Rows with a null time_series_id are never affected.
                    table.ForeignKey(
                        name: "fk_report_time_series_aggregation_report_time_series_instance_time_s",
                        column: x => x.time_series_id,
                        principalSchema: "em2s",
                        principalTable: "ReportTimeSeriesInstance",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The last table, because its principal, ReportTemplate, must already exist. This is
            // the bottom of the cascade chain that starts at ReportTimeSeriesCollection.
            migrationBuilder.CreateTable(
                name: "ReportTemplateFile",
                schema: "em2s",
                columns: table => new
                {
                    template_id = table.Column<Guid>(type: "uuid", nullable: false),
                    content = table.Column<byte[]>(type: "bytea", nullable: false)
                },
                constraints: table =>
                {
                    // The key doubles as the reference to ReportTemplate, giving one content row
                    // per template.
                    table.PrimaryKey("pk_report_template_file", x => x.template_id);
                    // Deleting the template deletes its bytes. Deleting a report instance reaches
                    // this table through the cascade from ReportTemplate.
                    table.ForeignKey(
                        name: "fk_report_template_file_report_template_template_id",
                        column: x => x.template_id,
                        principalSchema: "em2s",
                        principalTable: "ReportTemplate",
                        principalColumn: "template_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PostgreSQL does not index foreign key columns by itself, so the eight indexes below
            // cover them. This one lets a collection's report instances be found, and
            // cascade-deleted, without a full table scan.
            migrationBuilder.CreateIndex(
                name: "ix_report_instance_time_series_collection_collection_id",
                schema: "em2s",
                table: "ReportInstance",
                column: "time_series_collection_collection_id");

            // Not unique, since a report can have many subscriptions.
            migrationBuilder.CreateIndex(
                name: "ix_report_subscription_report_id",
                schema: "em2s",
                table: "ReportSubscription",
                column: "report_id");

            // Unique, so a second ReportTemplate row with the same report_id is rejected. This
            // enforces at most one template per report instance.
            migrationBuilder.CreateIndex(
                name: "ix_report_template_report_id",
                schema: "em2s",
                table: "ReportTemplate",
                column: "report_id",
                unique: true);

            // Serves finding all library templates in a category, and the cascade when a category
            // is deleted.
            migrationBuilder.CreateIndex(
                name: "ix_report_template_library_category_id",
                schema: "em2s",
                table: "ReportTemplateLibrary",
                column: "category_id");

            // Not unique. Several library entries may reference the same library file row.
            migrationBuilder.CreateIndex(
                name: "ix_report_template_library_template_file_template_id",
                schema: "em2s",
                table: "ReportTemplateLibrary",
                column: "template_file_template_id");

            // Unique on name, so two categories cannot share a name. Inserting a duplicate raises
            // a unique-constraint error.
            migrationBuilder.CreateIndex(
                name: "ix_report_template_library_category_name",
                schema: "em2s",
                table: "ReportTemplateLibraryCategory",
                column: "name",
                unique: true);

            // time_series_id may be null, so the index also holds rows that are not tied to any
            // time series instance.
            migrationBuilder.CreateIndex(
                name: "ix_report_time_series_aggregation_time_series_id",
                schema: "em2s",
                table: "ReportTimeSeriesAggregation",
                column: "time_series_id");

            // Covers lookups of a collection's time series instances and the cascade from
            // ReportTimeSeriesCollection. Up ends here, once every table and index has been
            // created.
            migrationBuilder.CreateIndex(
                name: "ix_report_time_series_instance_collection_id",
                schema: "em2s",
                table: "ReportTimeSeriesInstance",
                column: "collection_id");
        }
    }
}
