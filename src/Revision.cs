/*
 * Holds three read-only integers; ToString formats only Value through a string-table pattern,
 * ignoring Major and Minor.
 */
using System;

public sealed class Revision
{
    public readonly int Value;
    public readonly int Major;
    public readonly int Minor;

    public Revision(int major, int value, int minor)
    {
        Major = major;
        Value = value;
        Minor = minor;
    }

    public override string ToString()
    {
        return String.Format(StringDecoder.LookupString(-1118840528), Value.ToString());
    }
}
