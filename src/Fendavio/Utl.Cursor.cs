using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Fendavio
{
	public static partial class Utl
	{
		/// <summary>
		/// Makes a cursor from a bitmap with its hotspot at (hotspotX, hotspotY). The bitmap is
		/// written as a 32-bit .cur image, with the mask set where a pixel is fully transparent.
		/// </summary>
		public static Cursor CreateCursor(Bitmap bitmap, int hotspotX, int hotspotY)
		{
			int width = bitmap.Width, height = bitmap.Height;
			int maskStride = (width + 31) / 32 * 4;
			int imageSize = 40 + width * height * 4 + maskStride * height;
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			// CURSORDIR with one entry; the hotspot takes the place of the icon's planes and bit
			// count.
			writer.Write((short)0);
			writer.Write((short)2);
			writer.Write((short)1);
			writer.Write((byte)width);
			writer.Write((byte)height);
			writer.Write((byte)0);
			writer.Write((byte)0);
			writer.Write((short)hotspotX);
			writer.Write((short)hotspotY);
			writer.Write(imageSize);
			writer.Write(22);
			// BITMAPINFOHEADER; the height counts the colour rows and the mask rows.
			writer.Write(40);
			writer.Write(width);
			writer.Write(height * 2);
			writer.Write((short)1);
			writer.Write((short)32);
			writer.Write(0);
			writer.Write(imageSize - 40);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			// Rows are stored bottom-up, colour first, then the 1-bit mask.
			for (int y = height - 1; y >= 0; y--)
				for (int x = 0; x < width; x++)
					writer.Write(bitmap.GetPixel(x, y).ToArgb());
			for (int y = height - 1; y >= 0; y--)
			{
				byte[] row = new byte[maskStride];
				for (int x = 0; x < width; x++)
					if (bitmap.GetPixel(x, y).A == 0) row[x / 8] |= (byte)(0x80 >> (x % 8));
				writer.Write(row);
			}
			writer.Flush();
			stream.Position = 0;
			return new Cursor(stream);
		}
	}
}
