/// <summary>
/// Empty sealed class with only a parameterless constructor; it holds no state.
/// </summary>
internal sealed class Placeholder3 {
    public Placeholder3() {
    }
}
