// Stand-in for the RallavikSystems.Em2s framework's converter: optional dates are read and written as UTC, as timestamptz needs.
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace RallavikSystems.Em2s
{
    public class DbContextNullableDateTimeValueConverter : ValueConverter<DateTime?, DateTime?>
    {
        public DbContextNullableDateTimeValueConverter()
            : base(v => ToUtc(v), v => ToUtc(v))
        {
        }

        private static DateTime? ToUtc(DateTime? value)
        {
            return value.HasValue ? DateTime.SpecifyKind(value.Value, DateTimeKind.Utc) : null;
        }
    }
}
