using System.Collections.Generic;

public static class DebugLogger
{
    /// <summary>Returns fallback when value is null or equals empty, else value.</summary>
    public static T Coalesce<T>(T value, T empty, T fallback)
    {
        return value == null || EqualityComparer<T>.Default.Equals(value, empty) ? fallback : value;
    }
}

public class OrdersGrid2 : System.Windows.Forms.DataGridView
{
}
