/*
 * Stores publishing channels as compact camelCase JSON text for Entity Framework Core, building
 * new serializer options on every call.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lordetro.Em2s.Application.Reporting.User;

namespace Lordetro.Em2s.Application.Reporting;

internal class ReportPublisherConverter : ValueConverter<ReportPublishingChannelBase, string>
{
    public ReportPublisherConverter(ConverterMappingHints? mappingHints = null):
        base(p => Serialize(p), p => Deserialize(p), mappingHints)
    {    
    }

    private static string Serialize(ReportPublishingChannelBase value)
    {
        return JsonSerializer.Serialize(value, new JsonSerializerOptions
        {
            WriteIndented = false,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        });
    }

    private static ReportPublishingChannelBase Deserialize(string value)
    {
        // Reading needs the same camelCase policy, because System.Text.Json matches property names
        // case-sensitively by default and would otherwise not bind the names written above.
        return JsonSerializer.Deserialize<ReportPublishingChannelBase>(value, new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        });
    }
}
