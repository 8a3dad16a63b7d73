namespace Lordetro.Em2s.Application.TimeSeries
{
    /// <summary>
    /// One kind of data source: the name it is stored under and the ReportDataSource subtype that holds it.
    /// </summary>
    public record Em2sDataSourceRegistration
    {
        public string Name { get; set; }
        public Type DataSourceType { get; set; }
    }
}
