using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using Lordetro.Em2s.Application.Reporting.Repository.Sql;

#nullable disable

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Migrations
{
    [DbContext(typeof(ReportDbContext))]
    [Migration("20240712075645_Add_attachment_creation_date")]
    partial class Add_attachment_creation_date
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.4")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Dynamic.DynamicReportDb", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("text")
                        .HasColumnName("description");

                    b.Property<string>("EntityType")
                        .HasColumnType("text")
                        .HasColumnName("entity_type");

                    b.Property<Guid>("HierarchyNodeId")
                        .HasColumnType("uuid")
                        .HasColumnName("hierarchy_node_id");

                    b.Property<string>("LastModifiedBy")
                        .HasColumnType("text")
                        .HasColumnName("last_modified_by");

                    b.Property<DateTime>("LastModifiedDate")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("last_modified_date");

                    b.Property<string>("Name")
                        .HasColumnType("text")
                        .HasColumnName("name");

                    b.HasKey("Id")
                        .HasName("pk_dynamic_report");

                    b.ToTable("DynamicReport", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Dynamic.DynamicReportTemplateDb", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<byte[]>("Content")
                        .IsRequired()
                        .HasColumnType("bytea")
                        .HasColumnName("content");

                    b.HasKey("Id")
                        .HasName("pk_dynamic_report_template");

                    b.ToTable("DynamicReportTemplate", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Logging.ReportLogDb", b =>
                {
                    b.Property<Guid>("ReportId")
                        .HasColumnType("uuid")
                        .HasColumnName("report_id");

                    b.Property<DateTime>("TimeStart")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("time_start");

                    b.Property<int>("ByteCount")
                        .HasColumnType("integer")
                        .HasColumnName("byte_count");

                    b.Property<string>("Format")
                        .HasColumnType("text")
                        .HasColumnName("format");

                    b.Property<string>("JsonParameters")
                        .HasColumnType("text")
                        .HasColumnName("json_parameters");

                    b.Property<int>("RowCount")
                        .HasColumnType("integer")
                        .HasColumnName("row_count");

                    b.Property<int>("Status")
                        .HasColumnType("integer")
                        .HasColumnName("status");

                    b.Property<long>("TimeDataRetrieval")
                        .HasColumnType("bigint")
                        .HasColumnName("time_data_retrieval");

                    b.Property<DateTime>("TimeEnd")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("time_end");

                    b.Property<long>("TimeProcessing")
                        .HasColumnType("bigint")
                        .HasColumnName("time_processing");

                    b.Property<long>("TimeRendering")
                        .HasColumnType("bigint")
                        .HasColumnName("time_rendering");

                    b.HasKey("ReportId", "TimeStart")
                        .HasName("pk_report_log");

                    b.ToTable("ReportLog", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportDb", b =>
                {
                    b.Property<Guid>("ReportId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("report_id");

                    b.Property<string>("CreatedBy")
                        .IsRequired()
                        .HasMaxLength(250)
                        .HasColumnType("character varying(250)")
                        .HasColumnName("created_by");

                    b.Property<DateTime>("CreatedDate")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("created_date");

                    b.Property<string>("Description")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)")
                        .HasColumnName("description");

                    b.Property<bool?>("IsCompatibleV1")
                        .HasColumnType("boolean")
                        .HasColumnName("is_compatible_v1");

                    b.Property<bool>("IsPersonal")
                        .HasColumnType("boolean")
                        .HasColumnName("is_personal");

                    b.Property<string>("LanguageCode")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)")
                        .HasColumnName("language_code");

                    b.Property<string>("LastModifiedBy")
                        .IsRequired()
                        .HasMaxLength(250)
                        .HasColumnType("character varying(250)")
                        .HasColumnName("last_modified_by");

                    b.Property<DateTime>("LastModifiedDate")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("last_modified_date");

                    b.Property<Guid?>("LibraryTemplateId")
                        .HasColumnType("uuid")
                        .HasColumnName("library_template_id");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)")
                        .HasColumnName("name");

                    b.Property<int?>("NextPeriod")
                        .HasColumnType("integer")
                        .HasColumnName("next_period");

                    b.Property<Guid>("ParentId")
                        .HasColumnType("uuid")
                        .HasColumnName("parent_id");

                    b.Property<string>("Period")
                        .IsRequired()
                        .HasColumnType("text")
                        .HasColumnName("period");

                    b.Property<byte>("PeriodType")
                        .HasColumnType("smallint")
                        .HasColumnName("period_type");

                    b.Property<int?>("PreviousPeriod")
                        .HasColumnType("integer")
                        .HasColumnName("previous_period");

                    b.Property<string>("ReportTypeId")
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)")
                        .HasColumnName("report_type_id");

                    b.Property<int>("TimeSeriesCollectionCollectionId")
                        .HasColumnType("integer")
                        .HasColumnName("time_series_collection_collection_id");

                    b.Property<int>("VersionNumber")
                        .HasColumnType("integer")
                        .HasColumnName("version_number");

                    b.HasKey("ReportId")
                        .HasName("pk_report_instance");

                    b.HasIndex("TimeSeriesCollectionCollectionId")
                        .HasDatabaseName("ix_report_instance_time_series_collection_collection_id");

                    b.ToTable("ReportInstance", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportSubscriptionDb", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<string>("DataFilterId")
                        .HasColumnType("text")
                        .HasColumnName("data_filter_id");

                    b.Property<string>("FileFormat")
                        .IsRequired()
                        .HasColumnType("text")
                        .HasColumnName("file_format");

                    b.Property<DateTime?>("LastPublication")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("last_publication");

                    b.Property<DateTime>("NextPublication")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("next_publication");

                    b.Property<string>("Period")
                        .HasMaxLength(250)
                        .HasColumnType("character varying(250)")
                        .HasColumnName("period");

                    b.Property<string>("PublishingChannel")
                        .HasColumnType("text")
                        .HasColumnName("publishing_channel");

                    b.Property<string>("PublishingChannelType")
                        .HasColumnType("text")
                        .HasColumnName("publishing_channel_type");

                    b.Property<Guid>("ReportId")
                        .HasColumnType("uuid")
                        .HasColumnName("report_id");

                    b.Property<string>("Subscriber")
                        .IsRequired()
                        .HasMaxLength(250)
                        .HasColumnType("character varying(250)")
                        .HasColumnName("subscriber");

                    b.HasKey("Id")
                        .HasName("pk_report_subscription");

                    b.HasIndex("ReportId")
                        .HasDatabaseName("ix_report_subscription_report_id");

                    b.ToTable("ReportSubscription", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesAggregationDb", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("id");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("AggregationMethod")
                        .HasColumnType("integer")
                        .HasColumnName("aggregation_method");

                    b.Property<bool>("IncludeDate")
                        .HasColumnType("boolean")
                        .HasColumnName("include_date");

                    b.Property<TimeSpan>("MaximumGap")
                        .HasColumnType("interval")
                        .HasColumnName("maximum_gap");

                    b.Property<string>("Period")
                        .IsRequired()
                        .HasColumnType("text")
                        .HasColumnName("period");

                    b.Property<int>("Position")
                        .HasColumnType("integer")
                        .HasColumnName("position");

                    b.Property<int?>("TimeSeriesId")
                        .HasColumnType("integer")
                        .HasColumnName("time_series_id");

                    b.HasKey("Id")
                        .HasName("pk_report_time_series_aggregation");

                    b.HasIndex("TimeSeriesId")
                        .HasDatabaseName("ix_report_time_series_aggregation_time_series_id");

                    b.ToTable("ReportTimeSeriesAggregation", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesCollectionDb", b =>
                {
                    b.Property<int>("CollectionId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("collection_id");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("CollectionId"));

                    b.Property<int>("DataBufferAfter")
                        .HasColumnType("integer")
                        .HasColumnName("data_buffer_after");

                    b.Property<int>("DataBufferBefore")
                        .HasColumnType("integer")
                        .HasColumnName("data_buffer_before");

                    b.HasKey("CollectionId")
                        .HasName("pk_report_time_series_collection");

                    b.ToTable("ReportTimeSeriesCollection", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesDb", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("id");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("CollectionId")
                        .HasColumnType("integer")
                        .HasColumnName("collection_id");

                    b.Property<string>("DataSource")
                        .HasColumnType("text")
                        .HasColumnName("data_source");

                    b.Property<int>("DisplayValueType")
                        .HasColumnType("integer")
                        .HasColumnName("display_value_type");

                    b.Property<bool>("IncludeDataComment")
                        .HasColumnType("boolean")
                        .HasColumnName("include_data_comment");

                    b.Property<bool>("IncludeDataQuality")
                        .HasColumnType("boolean")
                        .HasColumnName("include_data_quality");

                    b.Property<bool>("IncludeDataValidity")
                        .HasColumnType("boolean")
                        .HasColumnName("include_data_validity");

                    b.Property<bool>("IncludeDate")
                        .HasColumnType("boolean")
                        .HasColumnName("include_date");

                    b.Property<bool>("IncludeNextData")
                        .HasColumnType("boolean")
                        .HasColumnName("include_next_data");

                    b.Property<bool>("IncludePreviousData")
                        .HasColumnType("boolean")
                        .HasColumnName("include_previous_data");

                    b.Property<bool>("IncludeTimeSeriesInfos")
                        .HasColumnType("boolean")
                        .HasColumnName("include_time_series_infos");

                    b.Property<int>("Position")
                        .HasColumnType("integer")
                        .HasColumnName("position");

                    b.HasKey("Id")
                        .HasName("pk_report_time_series_instance");

                    b.HasIndex("CollectionId")
                        .HasDatabaseName("ix_report_time_series_instance_collection_id");

                    b.ToTable("ReportTimeSeriesInstance", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateAttachmentDb", b =>
                {
                    b.Property<Guid>("TemplateId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("template_id");

                    b.Property<int>("ByteCount")
                        .HasColumnType("integer")
                        .HasColumnName("byte_count");

                    b.Property<DateTime>("CreationDate")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("timestamp with time zone")
                        .HasDefaultValueSql("CURRENT_DATE")
                        .HasColumnName("creation_date");

                    b.Property<int>("FileFormat")
                        .HasColumnType("integer")
                        .HasColumnName("file_format");

                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)")
                        .HasColumnName("file_name");

                    b.HasKey("TemplateId")
                        .HasName("pk_report_attachment");

                    b.ToTable("ReportAttachment", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateDb", b =>
                {
                    b.Property<Guid>("TemplateId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("template_id");

                    b.Property<int>("ByteCount")
                        .HasColumnType("integer")
                        .HasColumnName("byte_count");

                    b.Property<bool>("DataInLine")
                        .HasColumnType("boolean")
                        .HasColumnName("data_in_line");

                    b.Property<string>("FileFormat")
                        .IsRequired()
                        .HasColumnType("text")
                        .HasColumnName("file_format");

                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)")
                        .HasColumnName("file_name");

                    b.Property<Guid>("ReportId")
                        .HasColumnType("uuid")
                        .HasColumnName("report_id");

                    b.HasKey("TemplateId")
                        .HasName("pk_report_template");

                    b.HasIndex("ReportId")
                        .IsUnique()
                        .HasDatabaseName("ix_report_template_report_id");

                    b.ToTable("ReportTemplate", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateFileAttachmentDb", b =>
                {
                    b.Property<Guid>("TemplateId")
                        .HasColumnType("uuid")
                        .HasColumnName("template_id");

                    b.Property<byte[]>("Content")
                        .IsRequired()
                        .HasColumnType("bytea")
                        .HasColumnName("content");

                    b.HasKey("TemplateId")
                        .HasName("pk_report_attachment_file");

                    b.ToTable("ReportAttachmentFile", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateFileDb", b =>
                {
                    b.Property<Guid>("TemplateId")
                        .HasColumnType("uuid")
                        .HasColumnName("template_id");

                    b.Property<byte[]>("Content")
                        .IsRequired()
                        .HasColumnType("bytea")
                        .HasColumnName("content");

                    b.HasKey("TemplateId")
                        .HasName("pk_report_template_file");

                    b.ToTable("ReportTemplateFile", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateLibraryCategoryDb", b =>
                {
                    b.Property<Guid>("CategoryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("category_id");

                    b.Property<string>("Description")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)")
                        .HasColumnName("description");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)")
                        .HasColumnName("name");

                    b.HasKey("CategoryId")
                        .HasName("pk_report_template_library_category");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("ix_report_template_library_category_name");

                    b.ToTable("ReportTemplateLibraryCategory", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateLibraryDb", b =>
                {
                    b.Property<Guid>("TemplateLibraryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("template_library_id");

                    b.Property<int>("ByteCount")
                        .HasColumnType("integer")
                        .HasColumnName("byte_count");

                    b.Property<Guid>("CategoryId")
                        .HasColumnType("uuid")
                        .HasColumnName("category_id");

                    b.Property<bool>("DataInLine")
                        .HasColumnType("boolean")
                        .HasColumnName("data_in_line");

                    b.Property<string>("Description")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)")
                        .HasColumnName("description");

                    b.Property<int>("FileFormat")
                        .HasColumnType("integer")
                        .HasColumnName("file_format");

                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)")
                        .HasColumnName("file_name");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)")
                        .HasColumnName("name");

                    b.Property<Guid>("TemplateFileTemplateId")
                        .HasColumnType("uuid")
                        .HasColumnName("template_file_template_id");

                    b.HasKey("TemplateLibraryId")
                        .HasName("pk_report_template_library");

                    b.HasIndex("CategoryId")
                        .HasDatabaseName("ix_report_template_library_category_id");

                    b.HasIndex("TemplateFileTemplateId")
                        .HasDatabaseName("ix_report_template_library_template_file_template_id");

                    b.ToTable("ReportTemplateLibrary", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateLibraryFileDb", b =>
                {
                    b.Property<Guid>("TemplateId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("template_id");

                    b.Property<byte[]>("Content")
                        .IsRequired()
                        .HasColumnType("bytea")
                        .HasColumnName("content");

                    b.HasKey("TemplateId")
                        .HasName("pk_report_template_library_file");

                    b.ToTable("ReportTemplateLibraryFile", "em2s");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Dynamic.DynamicReportTemplateDb", b =>
                {
                    b.HasOne("Lordetro.Em2s.Application.Reporting.Dynamic.DynamicReportDb", "Report")
                        .WithOne("Template")
                        .HasForeignKey("Lordetro.Em2s.Application.Reporting.Dynamic.DynamicReportTemplateDb", "Id")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("fk_dynamic_report_template_dynamic_report_id");

                    b.Navigation("Report");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportDb", b =>
                {
                    b.HasOne("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesCollectionDb", "TimeSeriesCollection")
                        .WithMany()
                        .HasForeignKey("TimeSeriesCollectionCollectionId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("fk_report_instance_report_time_series_collection_time_series_collect");

                    b.Navigation("TimeSeriesCollection");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportSubscriptionDb", b =>
                {
                    b.HasOne("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportDb", "Report")
                        .WithMany("Subscriptions")
                        .HasForeignKey("ReportId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("fk_report_subscription_report_instance_report_id");

                    b.Navigation("Report");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesAggregationDb", b =>
                {
                    b.HasOne("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesDb", "TimeSeries")
                        .WithMany("Aggregations")
                        .HasForeignKey("TimeSeriesId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("fk_report_time_series_aggregation_report_time_series_instance_time_s");

                    b.Navigation("TimeSeries");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesDb", b =>
                {
                    b.HasOne("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesCollectionDb", "TimeSeriesCollection")
                        .WithMany("TimeSeries")
                        .HasForeignKey("CollectionId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("fk_report_time_series_instance_report_time_series_collection_time_se");

                    b.Navigation("TimeSeriesCollection");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateDb", b =>
                {
                    b.HasOne("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportDb", "Report")
                        .WithOne("ReportTemplate")
                        .HasForeignKey("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateDb", "ReportId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("fk_report_template_report_instance_report_id");

                    b.Navigation("Report");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateFileAttachmentDb", b =>
                {
                    b.HasOne("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateAttachmentDb", null)
                        .WithOne("TemplateFile")
                        .HasForeignKey("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateFileAttachmentDb", "TemplateId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("fk_report_attachment_file_report_attachment_template_id");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateFileDb", b =>
                {
                    b.HasOne("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateDb", null)
                        .WithOne("TemplateFile")
                        .HasForeignKey("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateFileDb", "TemplateId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("fk_report_template_file_report_template_template_id");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateLibraryDb", b =>
                {
                    b.HasOne("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateLibraryCategoryDb", "Category")
                        .WithMany()
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("fk_report_template_library_report_template_library_category_categor");

                    b.HasOne("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateLibraryFileDb", "TemplateFile")
                        .WithMany()
                        .HasForeignKey("TemplateFileTemplateId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("fk_report_template_library_report_template_library_file_template_fil");

                    b.Navigation("Category");

                    b.Navigation("TemplateFile");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Dynamic.DynamicReportDb", b =>
                {
                    b.Navigation("Template");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportDb", b =>
                {
                    b.Navigation("ReportTemplate");

                    b.Navigation("Subscriptions");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesCollectionDb", b =>
                {
                    b.Navigation("TimeSeries");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.ReportTimeSeriesDb", b =>
                {
                    b.Navigation("Aggregations");
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateAttachmentDb", b =>
                {
                    b.Navigation("TemplateFile")
                        .IsRequired();
                });

            modelBuilder.Entity("Lordetro.Em2s.Application.Reporting.Repository.Sql.Template.ReportTemplateDb", b =>
                {
                    b.Navigation("TemplateFile")
                        .IsRequired();
                });
#pragma warning restore 612, 618
        }
    }
}
