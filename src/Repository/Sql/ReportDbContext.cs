/*
 * Maps the reporting entities onto a PostgreSQL database through Entity Framework Core, with one
 * set per stored report entity. OnModelCreating fixes table names in the em2s schema, one-to-one
 * and one-to-many links, cascade deletes and value converters for enums, periods, timestamps and
 * data sources. The public constructor first passes the injected data source registrations to
 * ReportDataSourceConverter, which is the converter set on the time series DataSource column. The
 * internal constructor builds the same model but registers no sources.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using RallavikSystems.Em2s;
using Lordetro.Em2s.Application.Reporting.Dynamic;
using Lordetro.Em2s.Application.Reporting.User;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql;

internal sealed class ReportDbContext : DbContext
{
  public ReportDbContext(DbContextOptions<ReportDbContext> options, IEnumerable<Em2sDataSourceRegistration> em2SDataSourceRegistrations) : base(options)
  {
    // ReportDataSourceConverter.AddSources is static, so these registrations are not tied to this
    // one context instance.
    ReportDataSourceConverter.AddSources(em2SDataSourceRegistrations);
  }

  /// <summary>
  /// Skips AddSources, so the converter gets no registrations from this constructor.
  /// </summary>
  internal ReportDbContext(DbContextOptions<ReportDbContext> options) : base(options)
  {
  }

  public DbSet<ReportDb> Reports => Set<ReportDb>();

  public DbSet<ReportTemplateLibraryDb> TemplatesLibrary => Set<ReportTemplateLibraryDb>();

  public DbSet<ReportTemplateLibraryCategoryDb> Categories => Set<ReportTemplateLibraryCategoryDb>();
  public DbSet<ReportTemplateDb> Templates => Set<ReportTemplateDb>();
  public DbSet<ReportTemplateAttachmentDb> Attachments => Set<ReportTemplateAttachmentDb>();

  public DbSet<ReportLogDb> ReportLogs => Set<ReportLogDb>();
  public DbSet<ReportSubscriptionDb> ReportSubscriptions => Set<ReportSubscriptionDb>();

  public DbSet<DynamicReportDb> DynamicReports => Set<DynamicReportDb>();

  protected override void OnModelCreating(ModelBuilder modelBuilder)
  {
    modelBuilder.Entity<ReportTemplateFileDb>(elt => {
      elt.ToTable("ReportTemplateFile", schema: "em2s");
    });
    modelBuilder.Entity<ReportTemplateDb>(elt => {
      elt.ToTable("ReportTemplate", schema: "em2s");
      // The foreign key TemplateId sits on ReportTemplateFileDb, so each file row points back at
      // its template rather than the template holding a file id.
      elt
        .HasOne(o => o.TemplateFile)
        .WithOne()
        .HasForeignKey<ReportTemplateFileDb>(o => o.TemplateId);
    });
    modelBuilder.Entity<ReportTemplateFileAttachmentDb>(elt => {
      elt.ToTable("ReportAttachmentFile", schema: "em2s");
    });

    modelBuilder.Entity<ReportTemplateAttachmentDb>(elt => {
      elt.ToTable("ReportAttachment", schema: "em2s");
      // When an insert leaves CreationDate unset, PostgreSQL fills in the current date on the
      // server.
      elt.Property(e => e.CreationDate).HasDefaultValueSql("CURRENT_DATE");

      elt
        .HasOne(o => o.TemplateFile)
        .WithOne()
        .HasForeignKey<ReportTemplateFileAttachmentDb>(o => o.TemplateId);
    });

    // Stores the template format as the enum member name, not its number.
    modelBuilder.Entity<ReportTemplateDb>().Property(e => e.FileFormat).HasConversion(new EnumToStringConverter<ReportTemplateFormat>());

    // Deleting a collection removes its time series, and the cascade set on ReportTimeSeriesDb
    // further down then removes their aggregations too.
    modelBuilder.Entity<ReportTimeSeriesCollectionDb>()
      .HasMany(elt => elt.TimeSeries)
      .WithOne(elt => elt.TimeSeriesCollection)
      .HasForeignKey(elt => elt.CollectionId)
      .HasConstraintName("fk_report_time_series_instance_report_time_series_collection_time_se")
      .OnDelete(DeleteBehavior.Cascade);

    var reportTimeSeriesDb = modelBuilder.Entity<ReportTimeSeriesDb>();

    reportTimeSeriesDb
      .HasMany(elt => elt.Aggregations)
      .WithOne(elt => elt.TimeSeries)
      .HasForeignKey(elt => elt.TimeSeriesId)
      .OnDelete(DeleteBehavior.Cascade);


    // DataSource is saved as text, converted by ReportDataSourceConverter in both directions.
    reportTimeSeriesDb
      .Property(e => e.DataSource)
      .HasConversion<string>(new ReportDataSourceConverter());

    // A unique index, so two categories cannot share a name.
    modelBuilder.Entity<ReportTemplateLibraryCategoryDb>(entity => { entity.HasIndex(e => e.Name).IsUnique(); });
    modelBuilder.Entity<ReportTemplateLibraryDb>().HasOne(e => e.TemplateFile).WithMany().HasConstraintName("fk_report_template_library_report_template_library_file_template_fil");

    modelBuilder.Entity<ReportLogDb>(entity => {
      entity.ToTable("ReportLog", schema: "em2s");
      // The composite key allows at most one log row for each pair of report and start time.
      entity.HasKey(e => new { e.ReportId, e.TimeStart });
      entity.Property(e => e.TimeStart).HasConversion<DbContextDateTimeValueConverter>();
      entity.Property(e => e.TimeEnd).HasConversion<DbContextDateTimeValueConverter>();
    });

    modelBuilder.Entity<ReportDb>(entity => {
      entity.Property(r => r.Period).HasConversion(new ReportPeriodConverter());
      // Both optional periods are stored as nullable integers through
      // NullableTimeSpanFromSecondConverter.
      entity.Property(r => r.PreviousPeriod).HasConversion<int?>(new NullableTimeSpanFromSecondConverter());
      entity.Property(r => r.NextPeriod).HasConversion<int?>(new NullableTimeSpanFromSecondConverter());
      // Subscriptions join on ReportId instead of the primary key, which makes ReportId an
      // alternate key; deleting a report deletes its subscriptions.
      entity.HasMany(e => e.Subscriptions).WithOne(e => e.Report).HasForeignKey(e => e.ReportId).HasPrincipalKey(e => e.ReportId).OnDelete(DeleteBehavior.Cascade);
      entity.HasOne(e => e.TimeSeriesCollection).WithMany().HasConstraintName("fk_report_instance_report_time_series_collection_time_series_collect");
    });

    modelBuilder.Entity<ReportTimeSeriesAggregationDb>(entity => { entity.Property(e => e.Period).HasConversion(new ReportPeriodConverter()); });

    modelBuilder.Entity<ReportSubscriptionDb>(entity => {
      entity.Property(e => e.Period).HasConversion(new ReportPeriodConverter());
      entity.Property(e => e.PublishingChannel).HasConversion(new ReportPublisherConverter());
      // Writes the enum name; on reading, Enum.Parse throws if the stored text matches no
      // ReportFileFormat member.
      entity.Property(e => e.FileFormat).HasConversion(v => v.ToString(), v => (ReportFileFormat)Enum.Parse(typeof(ReportFileFormat), v));
      entity.Property(e => e.LastPublication).HasConversion<DbContextNullableDateTimeValueConverter>();
      entity.Property(e => e.NextPublication).HasConversion<DbContextDateTimeValueConverter>();
    });

    modelBuilder.Entity<DynamicReportDb>(entity => {
      // No foreign key property is named, so EF chooses it by convention on
      // DynamicReportTemplateDb.
      entity.HasOne(e => e.Template).WithOne(e => e.Report).HasForeignKey<DynamicReportTemplateDb>();
      entity.Property(e => e.LastModifiedDate).HasConversion<DbContextDateTimeValueConverter>();
    });

    // The base call comes after all of the mappings above.
    base.OnModelCreating(modelBuilder);
  }
}
