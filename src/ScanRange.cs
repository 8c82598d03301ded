/*
 * Holds a name, an index, a start and a length as public mutable fields.
 */
using System;

public sealed class ScanRange
{
    public string Name;

    public int Index;

    public int Start;

    public int Length;
}
