// Stand-in for the RallavikSystems.Em2s framework's time service; the host implements it.
namespace RallavikSystems.Em2s
{
    public interface ITimeService
    {
        DateTime GetCurrentUtcTime();

        DateTime GetCurrentUtcTimeInSeconds();

        TimeZoneInfo TimeZone { get; }
    }
}
