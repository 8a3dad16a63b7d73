/*
 * Maps a file name to a template format using the try pattern.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public interface IReportTemplateFileExtensionProvider
    {
        bool TryGetFileFormat(string fileName, out ReportTemplateFormat fileFormat);
    }
}
