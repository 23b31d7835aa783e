public sealed partial class ObjectRegistry
{
    /// <summary>
    /// Forgets every registered model.
    /// </summary>
    public void ccn()
    {
        this.items.Clear();
    }
}
