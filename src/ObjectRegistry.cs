using System.Collections.Generic;

public sealed partial class ObjectRegistry
{
    /// <summary>
    /// Item models keyed by number; each number maps to one model.
    /// </summary>
    private Dictionary<int, ItemModel> items = new Dictionary<int, ItemModel>();

    public ObjectRegistry()
    {
    }
}
