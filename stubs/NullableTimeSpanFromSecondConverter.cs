// Stand-in for the RallavikSystems.Em2s framework's converter: an optional time span stored as whole seconds.
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace RallavikSystems.Em2s
{
    public class NullableTimeSpanFromSecondConverter : ValueConverter<TimeSpan?, int?>
    {
        public NullableTimeSpanFromSecondConverter()
            : base(v => v.HasValue ? (int)v.Value.TotalSeconds : null, v => v.HasValue ? TimeSpan.FromSeconds(v.Value) : null)
        {
        }
    }
}
