/*
 * Publishing channel base type that carries only a type name string.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportPublishingChannelBase
    {
        public string TypeName { get; set; }
    }
}
