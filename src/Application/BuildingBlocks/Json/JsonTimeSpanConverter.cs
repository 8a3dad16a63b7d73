/*
 * Converts TimeSpan to and from JSON strings in the invariant constant "c" format, such as
 * "01:30:00" or "1.02:00:00".
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.BuildingBlocks.Json
{
    public class JsonTimeSpanConverter : JsonConverter<TimeSpan>
    {
        public override TimeSpan Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A JSON null gives a null string, so ParseExact throws, as it does for text in any
            // other format.
            return TimeSpan.ParseExact(reader.GetString(), "c", CultureInfo.InvariantCulture);
        }

        public override void Write(Utf8JsonWriter writer, TimeSpan value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString("c", CultureInfo.InvariantCulture));
        }
    }
}
