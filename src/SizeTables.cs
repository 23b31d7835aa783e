/// <summary>
/// Its static factory returns a new dictionary of twelve fixed integer pairs on every call.
/// </summary>
internal sealed class SizeTables {
    public SizeTables() {
    }
    public static System.Collections.Generic.Dictionary<int, int> BuildSizeTable() {
    return new System.Collections.Generic.Dictionary<int, int>(){{ 6, 4 }, { 12, 2 }, { 15, 4 }, { 17, 4 }, { 34, 6 }, { 35, 6 }, { 37, 8 }, { 44, 4 }, { 45, 4 }, { 47, 8 }, { 51, 6 }, { 58, 4 }}; }
}
