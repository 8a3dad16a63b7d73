/*
 * Defines the Entity Framework Core entity for the em2s.ReportInstance table; each row holds one
 * report's settings, template and time-series links, subscriptions and audit fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.User;

[Table("ReportInstance", Schema = "em2s")]
internal class ReportDb
{
    [Key]
    public Guid ReportId { get; set; }

    /// <summary>
    /// MaxLength caps the column at 100 characters, and Required makes it non-nullable in the
    /// schema.
    /// </summary>
    [MaxLength(100)]
    [Required]
    public string Name { get; set; }
    [MaxLength(1000)]
    public string? Description { get; set; }

    [Required]
    public ReportPeriod Period { get; set; } = null!;

    [Required]
    public ReportPeriodType PeriodType { get; set; }
        
    public TimeSpan? PreviousPeriod { get; set; }
    public TimeSpan? NextPeriod { get; set; }


    [MaxLength(200)]
    public string? ReportTypeId { get; set; } = null!;

    [MaxLength(100)]
    [Required]
    public string LanguageCode { get; set; } = null!;

    public bool IsPersonal { get; set; }
    /// <summary>
    /// As a non-nullable Guid this holds Guid.Empty when never set, unlike the nullable
    /// LibraryTemplateId below.
    /// </summary>
    public Guid ParentId { get; set; }
    public Guid? LibraryTemplateId { get; set; }

    public ReportTemplateDb? ReportTemplate { get; set; }
    [Required]
    public ReportTimeSeriesCollectionDb TimeSeriesCollection { get; set; } = null!;

    /// <summary>
    /// Stays null unless the subscriptions are loaded together with the entity.
    /// </summary>
    public ICollection<ReportSubscriptionDb>? Subscriptions { get; set; }
    [MaxLength(250)]
    [Required]
    public string CreatedBy { get; set; }
    [Required]
    public DateTime CreatedDate { get; set; }
    [MaxLength(250)]
    [Required]
    public string LastModifiedBy { get; set; }
    [Required]
    public DateTime LastModifiedDate { get; set; }
    public int VersionNumber { get; set; }
    public bool? IsCompatibleV1 { get; set; }
}
