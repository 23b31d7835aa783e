public sealed partial class ObjectRegistry
{
    /// <summary>
    /// Forgets every registered model.
    /// </summary>
    public void Clear()
    {
        this.items.Clear();
    }
}
