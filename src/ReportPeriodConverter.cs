/*
 * Stores ReportPeriod values as JSON text for Entity Framework Core through one shared options
 * instance that is never changed, so both directions use the same settings without locking.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Lordetro.Em2s.Application.BuildingBlocks.Json;
using Lordetro.Em2s.Application.Reporting.User;

namespace Lordetro.Em2s.Application.Reporting;

[ExcludeFromCodeCoverage]
internal class ReportPeriodConverter : ValueConverter<ReportPeriod, string>
{
    /// <summary>
    /// TimeSpan values go through JsonTimeSpanConverter and null properties are left out when
    /// writing; with no naming policy, property names are written as declared.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        Converters = 
        { 
            new JsonTimeSpanConverter()
        }, 
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    public ReportPeriodConverter(ConverterMappingHints? mappingHints = null):
        base(p => Serialize(p), p => Deserialize(p), mappingHints)
    {    
    }

    private static string Serialize(ReportPeriod value)
    {
        return JsonSerializer.Serialize(value, Options);
    }

    private static ReportPeriod Deserialize(string value)
    {
        return JsonSerializer.Deserialize<ReportPeriod>(value, Options);
    }
}
