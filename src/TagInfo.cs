/// <summary>
/// Empty class with no members; MapEntry.Definition and NameLookup.Kind hold references of this
/// type.
/// </summary>
public sealed class TagInfo
{
}
