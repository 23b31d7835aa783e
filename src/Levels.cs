using System.Collections.Generic;

/// <summary>
/// The game's data tables, loaded once at start-up: cmc() reads the item, species, zone and
/// animation tables, apd() the mesh-part table.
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
    public readonly Dictionary<int, ConfigSnapshot> aoq;

    private Levels(Dictionary<int, ConfigSnapshot> meshParts)
    {
        this.aoq = meshParts;
    }

    public static void cmc()
    {
        items = ItemTableLoader.LoadItemTable();
        species = SpeciesTableLoader.LoadSpeciesTable();
        zones = IndexMapLoader.LoadIndexMap();
        animations = OffsetMapLoader.LoadOffsetMap();
    }

    public static void apd()
    {
        instance = new Levels(MeshPartTableLoader.LoadMeshParts());
    }

    public static Levels apc()
    {
        return instance;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id without a mesh-part record.
    /// </summary>
    public static ConfigSnapshot apc(int id)
    {
        return instance.aoq[id];
    }

    public static bool apc(int id, out NameLookup lookup)
    {
        return species.TryGetValue(id, out lookup);
    }

    /// <summary>
    /// The animation a model plays, from the offset map.
    /// </summary>
    public static bool apc(int id, out int animationId)
    {
        return animations.TryGetValue(id, out animationId);
    }

    public static bool GetZone(int id, out int zone)
    {
        return zones.TryGetValue(id, out zone);
    }

    public static Dictionary<int, NameLookup> GetAll()
    {
        return species;
    }

    public static Dictionary<int, TextureRegion> cmg()
    {
        return items;
    }

    /// <summary>
    /// The motions of a stage object whose animations start at row.
    /// </summary>
    public static Holder apc(int id, int row)
    {
        return BuildHolder(id, row);
    }

    public static Holder apd(int id, int row)
    {
        return BuildHolder(id, row);
    }

    /// <summary>
    /// Which animation ids make up a stage object's motions is not in the source.
    /// </summary>
    private static Holder BuildHolder(int id, int row)
    {
        throw new System.NotSupportedException(string.Format("motion ids of stage object {0} (row {1}): layout not in the source", id, row));
    }

    /// <summary>
    /// No table in the source holds the attachment views of the pieces of categories 40-80.
    /// </summary>
    public static ViewProjectionSet cmh(int id)
    {
        throw new System.NotSupportedException(string.Format("attachment views of piece {0}: table not in the source", id));
    }
}
