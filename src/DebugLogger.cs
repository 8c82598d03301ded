using System.Collections.Generic;
using System.Globalization;

public static class DebugLogger
{
    public static bool IsNumeric(string text)
    {
        double value;
        return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
    }

    /// <summary>Returns fallback when value is null or equals empty, else value.</summary>
    public static T Coalesce<T>(T value, T empty, T fallback)
    {
        return value == null || EqualityComparer<T>.Default.Equals(value, empty) ? fallback : value;
    }

    public static char CharFromCode(int code)
    {
        return (char)code;
    }
}

public class OrdersGrid2 : System.Windows.Forms.DataGridView
{
}
