using System;
using System.Globalization;

public sealed partial class JulianDateConverter
{
    /// <summary>Converts a time text of the script output (invariant culture) to the engine's Julian date.</summary>
    private double ParseToJulian(string text)
    {
        DateTime time = DateTime.Parse(text, CultureInfo.InvariantCulture);
        return scriptOutput.ToJulianDate(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
    }
}
