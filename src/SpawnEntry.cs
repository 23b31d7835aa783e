/// <summary>
/// Wraps a single integer that cannot change after the constructor sets it.
/// </summary>
public sealed class SpawnEntry {
    public readonly int Value;
    public SpawnEntry(int value) { Value = value; }
}
