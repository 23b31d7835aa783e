using System;
using System.Collections.Generic;
using System.Reflection;
using OpenTK;
using Xunit;

namespace AlreLia.Tests
{
    // Every loader resolves its file through hidden strings (ResourcePathResolver formats ids and
    // suffixes with StringDecoder.LookupString), so these tests start behind that point: on the
    // bytes a loader decodes, on tables as Levels.cmc() would have left them, and on the objects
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
            SpriteFrame effect = walk.Frames[0].Model;
            Assert.Equal(ColorFormat.Secondary, effect.Kind);
            Assert.Equal(AlphaMode.Blended, effect.Mode);
            // Blended cells are one cell wide and two high on the 8x8 sheet.
            Assert.Equal(1 / 8f - 1 / 256f, effect.Regions[1].Width, 5);
            Assert.Equal(2 / 8f - 1 / 256f, effect.Regions[1].Height, 5);
        }

        [Fact]
        public void BoneTreeAsTheAnimationLoaderBuildsItCarriesAChildAlongItsRootsRotation()
        {
            ResourceCache.KeyVisibility = new Dictionary<long, bool>();
            var animation = new Animation(901);
            var root = new Animation.AnimationBone(0, 1);
            animation.Bones.Add(0, root);
            animation.Bones.Add(1, new Animation.AnimationBone(1, 1) { Parent = root });
            animation.BoneRotations = new Quaternion[2, 1];
            animation.BoneRotations[0, 0] = Quaternion.FromAxisAngle(Vector3.UnitY, (float)(Math.PI / 2));
            animation.BoneRotations[1, 0] = Quaternion.Identity;

            var mesh = new MeshData(52001);
            mesh.Translations = new[] { Vector3.Zero, new Vector3(0f, 0f, 10f) };
            mesh.Transforms = new Matrix4[2];
            mesh.SetBoneMatrices(new Matrix4[2]);
            mesh.UpdateTransform(0);
            mesh.UpdateTransform(1);

            MeshRenderer.ComputeBoneMatrices(7, mesh, animation, 0, out Matrix4[] final, false);

            Vector3 tip = Vector3.Transform(new Vector3(0f, 0f, 10f), final[1]);
            Assert.Equal(10f, tip.Length, 3);
            Assert.Equal(0f, tip.Z, 3);
            // With the root at the origin and the child unrotated, the child moves exactly as the root.
            Vector3 byRoot = Vector3.Transform(new Vector3(0f, 0f, 10f), final[0]);
            Assert.Equal(byRoot.X, tip.X, 3);
            // A key already computed is not recomputed unless it is the last part.
            MeshRenderer.ComputeBoneMatrices(7, mesh, animation, 0, out final, false);
            Assert.Null(final);
        }
    }
}
