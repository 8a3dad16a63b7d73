/*
 * Converts ReportDataSource values to and from indented camelCase JSON text so Entity Framework
 * Core can store them in a string column. The JSON options include a JsonDataSourceConverter built
 * from the registrations collected in a static set. Each AddSources call rebuilds those shared
 * options, and every conversion reads them under the same lock. Values converted before an
 * AddSources call use the converter built from the sources known at that time.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using RallavikSystems.Em2s;
using Lordetro.Em2s.Application.BuildingBlocks.Json;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Reporting;

[ExcludeFromCodeCoverage]
internal class ReportDataSourceConverter : ValueConverter<ReportDataSource, string>
{
    private static readonly object LockOptions = new object();
    private static readonly HashSet<Em2sDataSourceRegistration> Sources = new HashSet<Em2sDataSourceRegistration>();

    /// <summary>
    /// Built during static initialisation after Sources, so this first converter receives an empty
    /// list until AddSources replaces the options.
    /// </summary>
    private static JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Converters = 
        { 
            new JsonDataSourceConverter(Sources.ToList())
        }
    };

    public ReportDataSourceConverter(ConverterMappingHints? mappingHints = null):
        base(p=>Serialize(p), p=>Deserialize(p), mappingHints)
    {        
    }

    public static void AddSources(IEnumerable<Em2sDataSourceRegistration> em2SDataSourceRegistrations)
    {
        lock (LockOptions)
        {
            // ToList hands the converter a copy, which is why the options are rebuilt below rather
            // than updated in place.
            Sources.AddRange(em2SDataSourceRegistrations);

            jsonSerializerOptions = new JsonSerializerOptions
            {
                WriteIndented = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                Converters =
                {
                    new JsonDataSourceConverter(Sources.ToList())
                }
            };
        }
    }
    private static string Serialize(ReportDataSource value)
    {
        lock (LockOptions)
        {
            return JsonSerializer.Serialize(value, jsonSerializerOptions);
        }
    }

    private static ReportDataSource Deserialize(string value)
    {

        lock (LockOptions)
        {
            return JsonSerializer.Deserialize<ReportDataSource>(value, jsonSerializerOptions);
        }
    }
}
