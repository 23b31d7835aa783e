using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace AlreLia.Tests
{
    // Every loader resolves its file through hidden strings (ResourcePathResolver formats ids and
    // suffixes with StringDecoder.LookupString), so these tests start behind that point: on the
    // bytes a loader decodes, on tables as Levels.LoadTables() would have left them, and on the objects
    // the loaders build.
    public class LoaderTests
    {
        [Fact]
        public void TexturesFrom60000UpDecodeFourBitChannelsAndLowerIdsTheBitPackedLayout()
        {
            // An id-named texture file: 18-byte header, then 256x256 two-byte pixels.
            byte[] file = new byte[18 + 131072];
            file[18] = 0x21;
            file[19] = 0x43;

            // The decode ExpandPixelData runs, in the RGBA order it hands to GL.
            Assert.Equal(new byte[] { 0x30, 0x20, 0x10, 0x40 }, new ArraySegment<byte>(TextureDecoder.DecodePixels(file, 62100, true), 0, 4));
            Assert.Equal(new byte[] { 0x86, 0xC0, 0x00, 0x86 }, new ArraySegment<byte>(TextureDecoder.DecodePixels(file, 59900, true), 0, 4));
        }

        [Fact]
        public void PageLookupsWithoutASpeciesEntryAreCachedAsNullAndReloadStillMisses()
        {
            typeof(ResourceCache).GetField("pages", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Dictionary<int, StageObject>());
            typeof(Levels).GetField("species", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Dictionary<int, NameLookup>());

            Assert.False(ResourceCache.TryGetPage(4711, out StageObject page));
            // The second call is answered from the cache: found, but null.
            Assert.True(ResourceCache.TryGetPage(4711, out page));
            Assert.Null(page);
            Assert.False(ResourceCache.ReloadPage(4711, out page));
            Assert.Null(page);
        }

        [Fact]
        public void BuiltInWalkEffectIsALineFormatFrameWithBlendedCells()
        {
            // The effect frame has category 0, which SpriteFrame accepts only for the line format.
            FrameSet walk = FrameSet.CreateWalkFrames();

            Assert.Equal(11, walk.FrameCount);
            // The part plays as many steps as the set has frames.
            Assert.Equal(walk.FrameCount, walk.Frames[0].StepCount);
            SpriteFrame effect = walk.Frames[0].Model;
            Assert.Equal(ColorFormat.Secondary, effect.Kind);
            Assert.Equal(AlphaMode.Blended, effect.Mode);
            // Blended cells are one cell wide and two high on the 8x8 sheet.
            Assert.Equal(1 / 8f - 1 / 256f, effect.Regions[1].Width, 5);
            Assert.Equal(2 / 8f - 1 / 256f, effect.Regions[1].Height, 5);
        }
    }
}
