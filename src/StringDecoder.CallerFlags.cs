using System;

internal static partial class StringDecoder
{
    /// <summary>
    /// Kind of caller that first touched StringDecoder, recorded by its static constructor.
    /// </summary>
    [Flags]
    private enum CallerFlags
    {
        None = 0,
        ReflectionInvoke = 1,
        NoCaller = 2,
        ForeignAssembly = 4,
        SameAssembly = 8
    }
}
