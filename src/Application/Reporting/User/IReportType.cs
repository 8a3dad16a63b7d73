/*
 * Report type abstraction that exposes only a string identifier to callers.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public interface IReportType
    {
        string Id { get; }
    }
}
