/*
 * Input for adding a library template under a category, with its file name, content held as a
 * string, and DataInLine flag.
 */
namespace Lordetro.Em2s.Application.Reporting.User
{
    public class ReportTemplateLibraryCreationRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid CategoryId { get; set; }
        public string FileName { get; set; }
        public string Content { get; set; }
        public bool DataInLine { get; set; }
    }
}
