/*
 * Formats used for report generation and subscription delivery.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public enum ReportFileFormat
    {
        Excel,
        ExcelLegacy,
        ExcelOnline,
        Png,
        Json,
        JsonCompressed
    }
}
