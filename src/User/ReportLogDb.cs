using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Reporting.User;

[Table("ReportLog", Schema = "em2s")]
internal class ReportLogDb
{
    [Required]
    public Guid ReportId { get; set; }
    public string Format { get; set; }
    public DateTime TimeStart { get; set; }
    public DateTime TimeEnd { get; set; }
    /// <summary>
    /// Data retrieval time in milliseconds
    /// </summary>
    public long TimeDataRetrieval { get; set; }
    /// <summary>
    /// Processing time in milliseconds
    /// </summary>
    public long TimeProcessing { get; set; }
    /// <summary>
    /// Rendering + Publishing time in milliseconds
    /// </summary>
    public long TimeRendering { get; set; }
    public ReportRenderingStatus Status { get; set; }
    /// <summary>
    /// Stored as int, so counts above int.MaxValue (about 2 GB of bytes) cannot be held.
    /// </summary>
    public int ByteCount { get; set; }
    public int RowCount { get; set; }
    /// <summary>
    /// A null or empty value is read back as no parameters by ToReportLogParameters.
    /// </summary>
    public string? JsonParameters { get; set; }
}
