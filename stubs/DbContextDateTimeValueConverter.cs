// Stand-in for the RallavikSystems.Em2s framework's converter: dates are read and written as UTC, as timestamptz needs.
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace RallavikSystems.Em2s
{
    public class DbContextDateTimeValueConverter : ValueConverter<DateTime, DateTime>
    {
        public DbContextDateTimeValueConverter()
            : base(v => DateTime.SpecifyKind(v, DateTimeKind.Utc), v => DateTime.SpecifyKind(v, DateTimeKind.Utc))
        {
        }
    }
}
