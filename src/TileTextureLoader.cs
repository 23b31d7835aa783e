/*
 * Turns decoded pixel atlases into interface images. LoadTiles cuts four 16 by 16 tiles from the
 * top row of the atlas from DecodeTextureAtlas and stores them in ResourceCache.Bitmaps.
 * LoadCursors cuts ten 32 by 32 cells, flipped vertically, from the data for id 60002 and stores
 * them as cursors with a (0, 0) hotspot in CursorSet.Cursors. Both go through CreateBitmap, which
 * copies raw 32-bit pixels into a bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Fendavio;

internal sealed class TileTextureLoader
{
    internal static void LoadTiles()
    {
        Bitmap[] collection = new Bitmap[4];

        // The atlas is 256 pixels wide at 4 bytes per pixel, which is why 256 is passed as the row
        // width.
        byte[] block_textures = TextureDecoder.DecodeTextureAtlas();

        // X offsets of 0, 16, 32 and 48 at y 0 pick the first four tiles of the top row in order.
        byte[] texture = TextureAtlas.ExtractRegion(block_textures, 256, 0, 0, 16, 16, TextureAtlas.SpriteTransform.None, true);
        collection[0] = CreateBitmap(texture, 16, 16);

        texture = TextureAtlas.ExtractRegion(block_textures, 256, 16, 0, 16, 16, TextureAtlas.SpriteTransform.None, true);
        collection[1] = CreateBitmap(texture, 16, 16);

        texture = TextureAtlas.ExtractRegion(block_textures, 256, 32, 0, 16, 16, TextureAtlas.SpriteTransform.None, true);
        collection[2] = CreateBitmap(texture, 16, 16);

        texture = TextureAtlas.ExtractRegion(block_textures, 256, 48, 0, 16, 16, TextureAtlas.SpriteTransform.None, true);
        collection[3] = CreateBitmap(texture, 16, 16);

        ResourceCache.Bitmaps = collection;
    }

    internal static void LoadCursors()
    {
        Cursor[] collection = new Cursor[10];

        // Cursors 0 and 2 to 6 and 8 to 9 come from the row at y 224, and cursors 1 and 7 from the
        // row at y 192. The slot order therefore does not follow screen order.
        byte[] cursor_textures = ViewerFileLoader.ExpandPixelData(60002);
        // Each temporary bitmap is disposed as soon as its cursor has been created.
        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 0, 224, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[0] = Utl.CreateCursor(bitmap, 0, 0);
        }

        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 0, 192, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[1] = Utl.CreateCursor(bitmap, 0, 0);
        }

        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 32, 224, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[2] = Utl.CreateCursor(bitmap, 0, 0);
        }

        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 64, 224, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[3] = Utl.CreateCursor(bitmap, 0, 0);
        }

        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 96, 224, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[4] = Utl.CreateCursor(bitmap, 0, 0);
        }

        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 128, 224, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[5] = Utl.CreateCursor(bitmap, 0, 0);
        }

        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 160, 224, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[6] = Utl.CreateCursor(bitmap, 0, 0);
        }

        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 32, 192, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[7] = Utl.CreateCursor(bitmap, 0, 0);
        }

        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 192, 224, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[8] = Utl.CreateCursor(bitmap, 0, 0);
        }

        using (Bitmap bitmap = CreateBitmap(TextureAtlas.ExtractRegion(cursor_textures, 256, 224, 224, 32, 32, TextureAtlas.SpriteTransform.FlipVertical, true), 32, 32))
        {
            collection[9] = Utl.CreateCursor(bitmap, 0, 0);
        }

        CursorSet.Cursors = collection;
    }

    /// <summary>
    /// The copy writes texture.Length bytes starting at Scan0 with no stride handling. It lines up
    /// because a 32-bit row is exactly width * 4 bytes, but texture must not exceed width * height
    /// * 4 bytes.
    /// </summary>
    private static Bitmap CreateBitmap(byte[] texture, int width, int height)
    {
        Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
        System.Runtime.InteropServices.Marshal.Copy(texture, 0, bitmapData.Scan0, texture.Length);
        bitmap.UnlockBits(bitmapData);
        return bitmap;
    }
}
