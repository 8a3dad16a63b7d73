/*
 * Supplies a sequence of report types to its callers.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public interface IReportTypeService
    {
        IEnumerable<IReportType> GetReportTypes();
    }
}
