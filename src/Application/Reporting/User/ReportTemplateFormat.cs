/*
 * Template formats sharing their first four names with ReportFileFormat, without the Json ones.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public enum ReportTemplateFormat
    {
        Excel,
        ExcelLegacy,
        ExcelOnline,
        Png
    }
}
