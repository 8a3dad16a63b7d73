/*
 * Converts report log parameters to and from JSON text with Newtonsoft.Json; null or empty text
 * counts as no parameters.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Lordetro.Em2s.Application.Reporting.User;

internal static class ReportLogParameterExtensions
{
    /// <summary>
    /// Dates that are read back get DateTimeKind Unspecified.
    /// </summary>
    private static readonly JsonSerializerSettings SerializerSettings = new ()
    {
        DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
    };

    public static string? ToJson(this ReportLogParameters? value)
    {
        return JsonConvert.SerializeObject(value, SerializerSettings);
    }

    public static ReportLogParameters? ToReportLogParameters(this string? value)
    {
        if (string.IsNullOrEmpty(value))
            return null;

        // Text that parses to null, such as the JSON literal null, raises ArgumentNullException
        // instead of returning null.
        return JsonConvert.DeserializeObject<ReportLogParameters>(value, SerializerSettings) 
               ?? throw new ArgumentNullException(
                   "JsonConvert.DeserializeObject<ReportLogParameters>(value, serializerSettings)");
    }
}
