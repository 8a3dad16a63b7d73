/*
 * Whether a series is shown by its values or by their labels.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public enum ReportTimeSeriesDisplayValueType
    {
        Value,
        Label
    }
}
