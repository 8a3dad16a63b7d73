/*
 * Recursion choice for report listings; the tests here use None only.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public enum ReportQueryRecursionOption
    {
        None,
        Recursive
    }
}
