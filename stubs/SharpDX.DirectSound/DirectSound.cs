// STAND-IN, NOT THE REAL LIBRARY.
// SharpDX.DirectSound (the managed wrapper of the Windows DirectSound device) is served by no
// package registry, so this assembly stands in for it with the shapes of SharpDX 4.0.1 that
// AudioManager, ResourceCache and AlreLia call, and nothing more. It produces NO audio output:
// a buffer keeps the bytes written into it, its volume, its 3D values and its play state, so the
// program's own sound code runs and can be observed. The device keeps nothing.
// Play state: Play starts a buffer, Stop ends it, and a buffer that has played its bytes to the
// end stops by itself; the time that takes comes from the byte count and the wave format's
// AverageBytesPerSecond (a buffer without a format plays until Stop).
// WaveFormat comes from the real SharpDX package (SharpDX.Multimedia); positions are RawVector3
// as in SharpDX 4.x (SharpDX.Vector3 of SharpDX.Mathematics converts to it implicitly).

using System;
using System.Diagnostics;
using SharpDX.Mathematics.Interop;
using SharpDX.Multimedia;

namespace SharpDX.DirectSound
{
    [Flags]
    public enum BufferFlags
    {
        PrimaryBuffer = 0x1,
        Control3D = 0x10,
        ControlVolume = 0x80,
        GlobalFocus = 0x8000,
        Mute3DAtMaxDistance = 0x20000
    }

    public enum CooperativeLevel
    {
        Priority = 2
    }

    [Flags]
    public enum LockFlags
    {
        None = 0
    }

    [Flags]
    public enum PlayFlags
    {
        None = 0
    }

    /// <summary>
    /// Bits of SoundBuffer.Status.
    /// </summary>
    [Flags]
    public enum BufferStatus
    {
        Playing = 0x1
    }

    public class SoundBufferDescription
    {
        public BufferFlags Flags;
        public int BufferBytes;
        public WaveFormat Format;
    }

    /// <summary>
    /// The sound device. Buffers are created against it.
    /// </summary>
    public class DirectSound : IDisposable
    {
        public DirectSound()
        {
        }

        public void SetCooperativeLevel(IntPtr windowHandle, CooperativeLevel level)
        {
            // No device here shares its output with other windows: there is nothing to set.
        }

        /// <summary>
        /// The duplicate shares the original's bytes and format and starts stopped at position 0
        /// with the original's volume; it plays independently of the original.
        /// </summary>
        public SoundBuffer DuplicateSoundBuffer(SoundBuffer original)
        {
            return new SecondarySoundBuffer(this, original);
        }

        public void Dispose()
        {
            // The device holds nothing to release.
        }
    }

    public abstract class SoundBuffer : IDisposable
    {
        private readonly byte[] data;
        private readonly Stopwatch clock = new Stopwatch();
        private int startPosition;
        private readonly WaveFormat format;
        private bool playing;

        /// <summary>Attenuation in hundredths of a decibel (0 is full level).</summary>
        public int Volume { get; set; }

        // Values set through SoundBuffer3D or, on a primary buffer, SoundListener3D.
        internal RawVector3 Position3D;
        internal float MinDistance3D;
        internal float MaxDistance3D;

        protected SoundBuffer(DirectSound device, SoundBufferDescription description)
        {
            format = description.Format;
            data = new byte[description.BufferBytes];
        }

        protected SoundBuffer(DirectSound device, SoundBuffer original)
        {
            format = original.format;
            data = original.data;
            Volume = original.Volume;
        }

        /// <summary>
        /// The play position in bytes. Setting it moves playback there; while playing, reading it
        /// gives the position reached by now.
        /// </summary>
        public int CurrentPosition
        {
            get { return playing ? Math.Min(startPosition + PlayedBytes(), data.Length) : startPosition; }
            set
            {
                startPosition = value;
                if (playing)
                {
                    clock.Restart();
                }
            }
        }

        public int Status
        {
            get { return IsPlaying() ? (int)BufferStatus.Playing : 0; }
        }

        public void Play(int priority, PlayFlags flags)
        {
            playing = true;
            clock.Restart();
        }

        public void Stop()
        {
            startPosition = CurrentPosition;
            playing = false;
            clock.Reset();
        }

        /// <summary>
        /// Copies the data into the buffer from bufferOffset on; data that does not fit throws,
        /// as the device refuses a lock past the buffer's end.
        /// </summary>
        public void Write(byte[] source, int bufferOffset, LockFlags flags)
        {
            Array.Copy(source, 0, data, bufferOffset, source.Length);
        }

        public void Dispose()
        {
            playing = false;
        }

        private bool IsPlaying()
        {
            if (!playing)
            {
                return false;
            }
            if (format == null || format.AverageBytesPerSecond <= 0)
            {
                return true;
            }
            if (startPosition + PlayedBytes() < data.Length)
            {
                return true;
            }
            // Played to the end: the buffer stops by itself.
            Stop();
            return false;
        }

        private int PlayedBytes()
        {
            if (format == null || format.AverageBytesPerSecond <= 0)
            {
                return 0;
            }
            return (int)Math.Min(int.MaxValue, clock.Elapsed.TotalSeconds * format.AverageBytesPerSecond);
        }
    }

    public class PrimarySoundBuffer : SoundBuffer
    {
        public PrimarySoundBuffer(DirectSound device, SoundBufferDescription description)
            : base(device, description)
        {
        }
    }

    public class SecondarySoundBuffer : SoundBuffer
    {
        public SecondarySoundBuffer(DirectSound device, SoundBufferDescription description)
            : base(device, description)
        {
        }

        internal SecondarySoundBuffer(DirectSound device, SoundBuffer original)
            : base(device, original)
        {
        }
    }

    /// <summary>
    /// The 3D view of a buffer: its values live on the buffer, so every SoundBuffer3D made for one
    /// buffer sees the same position and distances.
    /// </summary>
    public class SoundBuffer3D
    {
        private readonly SoundBuffer buffer;

        public SoundBuffer3D(SoundBuffer buffer)
        {
            this.buffer = buffer;
        }

        public float MinDistance
        {
            get { return buffer.MinDistance3D; }
            set { buffer.MinDistance3D = value; }
        }

        public float MaxDistance
        {
            get { return buffer.MaxDistance3D; }
            set { buffer.MaxDistance3D = value; }
        }

        public RawVector3 Position
        {
            get { return buffer.Position3D; }
            set { buffer.Position3D = value; }
        }
    }

    /// <summary>
    /// The listener, reached through the primary buffer; its position lives on that buffer.
    /// </summary>
    public class SoundListener3D
    {
        private readonly SoundBuffer primary;

        public SoundListener3D(SoundBuffer primary)
        {
            this.primary = primary;
        }

        public RawVector3 Position
        {
            get { return primary.Position3D; }
            set { primary.Position3D = value; }
        }
    }
}
