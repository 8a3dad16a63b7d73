/*
 * Writes a ReportDataSource as one JSON object whose "dataSourceType" property holds the
 * registered name of its runtime type, followed by that type's own properties, and reads such
 * objects back as the registered subtype. In both directions the property work goes to a copy of
 * the serializer options with this converter removed. That copy is built on first use and kept in
 * propertyOptions.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordetro.Em2s.Application.Reporting;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.BuildingBlocks.Json
{
    /// <summary>
    /// Writes a data source with the registered name of its type beside its properties, and reads it back as that type.
    /// </summary>
    public class JsonDataSourceConverter : JsonConverter<ReportDataSource>
    {
        private const string TypePropertyName = "dataSourceType";

        private readonly List<Em2sDataSourceRegistration> registrations;
        private JsonSerializerOptions propertyOptions;

        public JsonDataSourceConverter(List<Em2sDataSourceRegistration> registrations)
        {
            this.registrations = registrations;
        }

        public override ReportDataSource Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using var document = JsonDocument.ParseValue(ref reader);
            var name = document.RootElement.TryGetProperty(TypePropertyName, out var typeName) ? typeName.GetString() : null;
            // A missing or unregistered name falls back to the base type. For example, "x" with no
            // matching registration gives typeof(ReportDataSource), so only the base properties
            // are read.
            var type = registrations.FirstOrDefault(r => r.Name == name)?.DataSourceType ?? typeof(ReportDataSource);
            return (ReportDataSource)document.RootElement.Deserialize(type, GetPropertyOptions(options));
        }

        public override void Write(Utf8JsonWriter writer, ReportDataSource value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            // An unregistered runtime type writes a null name, which Read maps back to the base
            // type unless some registration has a null name.
            writer.WriteString(TypePropertyName, registrations.FirstOrDefault(r => r.DataSourceType == value.GetType())?.Name);
            using var document = JsonSerializer.SerializeToDocument(value, value.GetType(), GetPropertyOptions(options));
            foreach (var property in document.RootElement.EnumerateObject())
            {
                property.WriteTo(writer);
            }
            writer.WriteEndObject();
        }

        private JsonSerializerOptions GetPropertyOptions(JsonSerializerOptions options)
        {
            if (propertyOptions is null)
            {
                var copy = new JsonSerializerOptions(options);
                // Removing this instance keeps the inner call for the base ReportDataSource type
                // from coming back into Read or Write.
                copy.Converters.Remove(this);
                propertyOptions = copy;
            }
            return propertyOptions;
        }
    }
}
