using System.Collections.Generic;
using System.Threading;

public sealed class ResourceLoader
{
    private Thread workerThread;
    private ViewerState state;
    public bool IsRunning;
    private Queue<string> pendingKeys = new Queue<string>();
    public Dictionary<string, Fendavio.ModelPart> Textures = new Dictionary<string, Fendavio.ModelPart>();
    private object queueLock = new object();
    /// <summary>
    /// Public lock for callers; queueLock separately guards pendingKeys.
    /// </summary>
    public object SyncRoot = new object();
    /// <summary>
    /// Tiles grouped by integer key, alongside the flat Tiles list.
    /// </summary>
    public Dictionary<int, List<ItemModel>> TilesByKey = new Dictionary<int, List<ItemModel>>();
    public List<ItemModel> Tiles = new List<ItemModel>();

    public ResourceLoader(ViewerState viewerState)
    {
        state = viewerState;
    }
}
