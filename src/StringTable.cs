// Stand-in for the obfuscator's string table, whose encrypted data is not in the source. It decodes
// nothing and guesses no hidden string: an id gives its own number as text, and the few ids whose
// callers need a value of some form get a neutral one chosen from that use alone.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

internal static class StringTable
{
    private static readonly Dictionary<int, string> Neutral = new Dictionary<int, string>
    {
        { 1932578051, string.Empty },
        { 1932576803, "2000-01-01" },
        { 1932590537, "2000-01-01" },
        { 1932575665, "\n" },
        { 1932583833, "OK" },
        { 1932590285, "{0} {1} {2} {3} {4} {5} {6} {7}" },
        { 1932590418, "quote?symbol={0}" },
        { 1932574883, Path.DirectorySeparatorChar + "1932574883" },
        { 1932583768, "1932582974" },
        { 1932590189, "1932582974" },
        { 1932590555, "1932582974" },
        { 1932590109, "1932583116" },
        { 1932581782, "Symbol" },
        { 1932590112, "1932583374" },
        { 1932590131, "1932583403" },
        { 1932584477, "1932584659" },
        { 1932590722, "1932584659" },
    };

    public static string Get(int id)
    {
        string value;
        return Neutral.TryGetValue(id, out value) ? value : id.ToString(CultureInfo.InvariantCulture);
    }
}
