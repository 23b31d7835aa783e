using System.Collections.Generic;
using System.IO;
using Fendavio;

/// <summary>
/// The loaders of textures by id and of the viewer's model files and tables.
/// </summary>
internal static class ViewerFileLoader
{
    /// <summary>
    /// Decodes texture resourceId, read from its id-named file as EntryEditorForm.LoadSprite reads
    /// it, into 256x256 RGBA pixels. Null when the file is not present or too short.
    /// </summary>
    public static byte[] ExpandPixelData(int resourceId)
    {
        string path = AppContext.DataDirectory + resourceId.ToString(StringDecoder.LookupString(-1118842173)) + "_01.dat";
        if (!File.Exists(path))
        {
            return null;
        }
        byte[] array = File.ReadAllBytes(path);
        // Incorrect File Length
        if (array.Length < 131090)
        {
            return null;
        }
        return TextureDecoder.DecodePixels(array, resourceId, true);
    }

    /// <summary>
    /// The layout of the viewer's model files is not in the source.
    /// </summary>
    public static ItemModel LoadModel(string path, bool preload, ViewerState state)
    {
        throw new System.NotSupportedException("model file " + path + ": layout not in the source");
    }

    /// <summary>
    /// The layout of the viewer's model files is not in the source.
    /// </summary>
    public static ItemModel LoadModelFile(string path, bool preload, ViewerState state, bool shared)
    {
        throw new System.NotSupportedException("model file " + path + ": layout not in the source");
    }

    /// <summary>
    /// Where the editor's palette comes from is not in the source.
    /// </summary>
    public static int[] LoadPaletteTable()
    {
        throw new System.NotSupportedException("palette table: source not in the source");
    }

    /// <summary>
    /// The file and layout of the entry tables are not in the source.
    /// </summary>
    public static void LoadEntryTables(out Dictionary<int, EntryTable.TileData> tiles, out Dictionary<int, EntryTable.TileData.SubEntry> subEntries)
    {
        throw new System.NotSupportedException("entry tables: layout not in the source");
    }
}
