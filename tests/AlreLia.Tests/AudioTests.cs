using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using SharpDX.DirectSound;
using SharpDX.Multimedia;
using Xunit;

namespace AlreLia.Tests
{
    // AudioManager's constructor reads a hidden string (the MCI alias, AudioManager.cs:27), so these
    // tests hand the static sound calls a device and cached buffers as Initialize and a first load
    // would have left them (a load resolves its path through hidden strings).
    [Collection("AudioManager")]
    public class AudioTests
    {
        private static readonly DirectSound Device = new DirectSound();

        public AudioTests()
        {
            typeof(AudioManager).GetField("directSound", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Device);
            ResourceCache.SoundBuffers = new Dictionary<int, SecondarySoundBuffer>();
            ResourceCache.ActiveSounds = new List<SecondarySoundBuffer>();
        }

        // Ten seconds of 8 kHz 8-bit mono: long enough to still be playing while a test runs.
        private static SecondarySoundBuffer CacheSound(int id, BufferFlags flags)
        {
            var description = new SoundBufferDescription { Flags = flags, BufferBytes = 80000, Format = new WaveFormat(8000, 8, 1) };
            var sound = new SecondarySoundBuffer(Device, description);
            ResourceCache.SoundBuffers.Add(id, sound);
            return sound;
        }

        [Fact]
        public void ButtonPressRestartsItsCachedClickSoundAtTheFixedVolume()
        {
            var button = new ButtonControl("ok", string.Empty, new RectangleF(0, 0, 10, 10), null);
            var sound = CacheSound((int)button.ClickSound, BufferFlags.GlobalFocus | BufferFlags.ControlVolume);
            sound.CurrentPosition = 70000;

            button.OnMouseDown(MouseButtons.Left, Point.Empty);

            Assert.Equal((int)BufferStatus.Playing, sound.Status);
            Assert.True(sound.CurrentPosition < 70000);
            Assert.Equal(-870, sound.Volume);
            Assert.Empty(ResourceCache.ActiveSounds);
        }

        [Fact]
        public void PlaySound3DPlaysAPlayingSoundAgainThroughAPositionedDuplicateAndAFlatSoundUnpositioned()
        {
            var sound = CacheSound(1, BufferFlags.GlobalFocus | BufferFlags.ControlVolume | BufferFlags.Control3D);
            var flat = CacheSound(2, BufferFlags.GlobalFocus | BufferFlags.ControlVolume);

            AudioManager.PlaySound3D(1, new OpenTK.Vector3(5, 7, 9), 5, -870);
            AudioManager.PlaySound3D(1, new OpenTK.Vector3(15, 7, 19), 5, -870);
            AudioManager.PlaySound3D(2, OpenTK.Vector3.Zero, 5, -870);
            AudioManager.PlaySound3D(2, OpenTK.Vector3.Zero, 5, -870);

            Assert.Equal((int)BufferStatus.Playing, sound.Status);
            Assert.Equal((int)BufferStatus.Playing, flat.Status);
            Assert.Equal(2, ResourceCache.ActiveSounds.Count);
            var duplicate = ResourceCache.ActiveSounds[0];
            Assert.Equal((int)BufferStatus.Playing, duplicate.Status);
            Assert.Equal(-871, duplicate.Volume);
            Assert.Equal(15f, new SoundBuffer3D(duplicate).Position.X);
            Assert.Equal(9f, new SoundBuffer3D(sound).Position.Z);
            Assert.Equal((int)BufferStatus.Playing, ResourceCache.ActiveSounds[1].Status);
        }

        [Fact]
        public void TheListenerFollowsTheMapPositionOnceInitialized()
        {
            var audio = (AudioManager)FormatterServices.GetUninitializedObject(typeof(AudioManager));
            typeof(AudioManager).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(audio, null);
            var listener = (SoundListener3D)typeof(AudioManager).GetField("listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(audio);

            AppContext.Map.SetPosition(1234f, 4321f);

            Assert.Equal(1234f, listener.Position.X);
            Assert.Equal(AppContext.Map.Position.Y, listener.Position.Y);
            Assert.Equal(4321f, listener.Position.Z);
        }
    }
}
