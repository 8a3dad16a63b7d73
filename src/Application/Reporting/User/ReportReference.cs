/*
 * Refers to a report by its id alone, with no other fields.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportReference
    {
        public Guid Id { get; set; }
    }
}
