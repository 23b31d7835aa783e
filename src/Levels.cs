using System.Collections.Generic;

/// <summary>
/// The game's data tables, loaded once at start-up: LoadTables() reads the item, species, zone and
/// animation tables, LoadMeshParts() the mesh-part table.
/// </summary>
internal sealed class Levels
{
    private static Levels instance;

    private static Dictionary<int, TextureRegion> items;

    private static Dictionary<int, NameLookup> species;

    private static Dictionary<int, int> zones;

    private static Dictionary<int, int> animations;

    /// <summary>
    /// Mesh-part configs keyed by piece or animation id.
    /// </summary>
    public readonly Dictionary<int, ConfigSnapshot> MeshParts;

    private Levels(Dictionary<int, ConfigSnapshot> meshParts)
    {
        this.MeshParts = meshParts;
    }

    public static void LoadTables()
    {
        items = ItemTableLoader.LoadItemTable();
        species = SpeciesTableLoader.LoadSpeciesTable();
        zones = IndexMapLoader.LoadIndexMap();
        animations = OffsetMapLoader.LoadOffsetMap();
    }

    public static void LoadMeshParts()
    {
        instance = new Levels(MeshPartTableLoader.LoadMeshParts());
    }

    public static Levels GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id without a mesh-part record.
    /// </summary>
    public static ConfigSnapshot GetMeshPart(int id)
    {
        return instance.MeshParts[id];
    }

    public static bool TryGetSpecies(int id, out NameLookup lookup)
    {
        return species.TryGetValue(id, out lookup);
    }

    /// <summary>
    /// The animation a model plays, from the offset map.
    /// </summary>
    public static bool TryGetAnimationId(int id, out int animationId)
    {
        return animations.TryGetValue(id, out animationId);
    }

    public static bool GetZone(int id, out int zone)
    {
        return zones.TryGetValue(id, out zone);
    }

    public static Dictionary<int, NameLookup> GetAllSpecies()
    {
        return species;
    }

    public static Dictionary<int, TextureRegion> GetItems()
    {
        return items;
    }

    /// <summary>
    /// The motions of a stage object whose animations start at row.
    /// </summary>
    public static Holder GetStageMotions(int id, int row)
    {
        return BuildStageMotions(id, row);
    }

    public static Holder ReloadStageMotions(int id, int row)
    {
        return BuildStageMotions(id, row);
    }

    /// <summary>
    /// Which animation ids make up a stage object's motions is not in the source.
    /// </summary>
    private static Holder BuildStageMotions(int id, int row)
    {
        throw new System.NotSupportedException(string.Format("motion ids of stage object {0} (row {1}): layout not in the source", id, row));
    }

    /// <summary>
    /// No table in the source holds the attachment views of the pieces of categories 40-80.
    /// </summary>
    public static ViewProjectionSet GetAttachmentViews(int id)
    {
        throw new System.NotSupportedException(string.Format("attachment views of piece {0}: table not in the source", id));
    }
}
