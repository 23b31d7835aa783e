/*
 * Holds a shared white default tint and, in the nested Trig class, lookup tables filled once by
 * its static constructor: sine and cosine for each whole degree from 0 to 359, and tangent for
 * each whole degree from -90 to 89.
 */
using System;
using OpenTK;

public sealed partial class Display
{
    public static Vector3 DefaultTint = new Vector3(1, 1, 1);

    /// <summary>
    /// The private constructor means only code inside Display can create an instance.
    /// </summary>
    private Display() { }

    public static partial class Trig
    {
        public static float[] SinDegrees;
        public static float[] CosDegrees;
        public static float[] TanDegrees;
        public static int[] Buckets;
        public static float[] Weights;

        static Trig()
        {
            Trig.SinDegrees = new float[360];
            Trig.CosDegrees = new float[360];
            Trig.TanDegrees = new float[180];
            Trig.Buckets = new int[2048];
            Trig.Weights = new float[2048];
            for (int key = 0; key < 360; key++)
            {
                // Converts degrees to radians by multiplying by pi/180; for example, key 90 gives
                // pi/2, so SinDegrees[90] is 1.
                double radian = 0.017453292519943295 * key;
                Trig.SinDegrees[key] = (float)Math.Sin(radian);
                Trig.CosDegrees[key] = (float)Math.Cos(radian);
            }
            for (int key = -90; key < 90; key++)
            {
                double radian = 0.017453292519943295 * key;
                // Offsetting by 90 maps -90 to index 0 and 89 to index 179, so TanDegrees[90]
                // holds tan 0, which is 0.
                Trig.TanDegrees[key + 90] = (float)Math.Tan(radian);
            }
        }
    }

    private static Display instance;
    private TextureAtlas textureAtlas;
    private ObjectRegistry objectRegistry;
    private EntryTable entryTable;
}
