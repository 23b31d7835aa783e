namespace DilmunCommon {
    /// <summary>
    /// The shared library's own helpers. This program uses none of them; ComponentHolder only
    /// names the type in an alias (using Lib = DilmunCommon.NLib).
    /// </summary>
    public static class NLib {
    }
}
