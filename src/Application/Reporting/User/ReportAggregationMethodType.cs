/*
 * How an aggregation combines the values in each aggregation period; Average is the default value.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public enum ReportAggregationMethodType
    {
        Average,
        Minimum,
        Maximum,
        Sum
    }
}
