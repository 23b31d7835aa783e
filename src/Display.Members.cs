using System;
using OpenTK;

public sealed partial class Display
{
    /// <summary>
    /// Creates the single Display with its texture atlas, object registry and entry table. The
    /// entry table reads its tile tables while it is built.
    /// </summary>
    public static void Initialize()
    {
        Display display = new Display();
        display.textureAtlas = new TextureAtlas();
        display.objectRegistry = new ObjectRegistry();
        display.entryTable = new EntryTable();
        instance = display;
    }

    /// <summary>
    /// The single Display made by Initialize.
    /// </summary>
    public static Display GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// The texture atlas of the single Display.
    /// </summary>
    public static TextureAtlas GetTextureAtlas()
    {
        return instance.textureAtlas;
    }

    /// <summary>
    /// The entry table (tiles and their choices) of the single Display.
    /// </summary>
    public static EntryTable GetWorld()
    {
        return instance.entryTable;
    }

    /// <summary>
    /// The item models registered on this Display.
    /// </summary>
    public ObjectRegistry ObjectRegistry
    {
        get { return this.objectRegistry; }
    }

    public static partial class Trig
    {
        /// <summary>
        /// Sine of a whole number of degrees from the SinDegrees table; any angle is wrapped into
        /// 0 to 359 first, so -90 reads entry 270.
        /// </summary>
        public static float Sin(int degrees)
        {
            return Trig.SinDegrees[Trig.Wrap(degrees)];
        }

        /// <summary>
        /// Cosine of a whole number of degrees from the CosDegrees table, wrapped like Sin.
        /// </summary>
        public static float Cos(int degrees)
        {
            return Trig.CosDegrees[Trig.Wrap(degrees)];
        }

        private static int Wrap(int degrees)
        {
            int key = degrees % 360;
            return key < 0 ? key + 360 : key;
        }

        /// <summary>
        /// Refills Weights and Buckets for the current view: entry i is i base (600-high) pixels in
        /// pixels of the view, as a float and rounded down. Runs whenever the view changes size,
        /// after AppContext.Map has taken the new size.
        /// </summary>
        public static void RefreshScale()
        {
            float scale = AppContext.Map.Scale;
            for (int i = 0; i < Trig.Weights.Length; i++)
            {
                Trig.Weights[i] = i * scale;
                Trig.Buckets[i] = (int)Trig.Weights[i];
            }
        }
    }
}
