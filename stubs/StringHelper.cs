// Stand-in for the RallavikSystems.Em2s framework's string helper.
using System.Globalization;

namespace RallavikSystems.Em2s
{
    public static class StringHelper
    {
        public static string FormatCurrentCulture(string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        public static string FormatCurrentUICulture(string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentUICulture, format, args);
        }
    }
}
