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
        /// The duplicate shares the original's bytes, format and flags and starts stopped at
        /// position 0 with the original's volume; it plays independently of the original. As in
        /// SharpDX, it comes back as a plain SoundBuffer (the device's IDirectSoundBuffer): a
        /// SecondarySoundBuffer for it is got through QueryInterface.
        /// </summary>
        public SoundBuffer DuplicateSoundBuffer(SoundBuffer original)
        {
            return new SoundBuffer(this, original);
        }

        public void Dispose()
        {
            // The device holds nothing to release.
        }
    }

    public struct BufferCapabilities
    {
        public BufferFlags Flags;
    }

    /// <summary>
    /// The device's buffer itself. Every interface got for it through QueryInterface shares it,
    /// and it is released, which stops it, when the last of them is disposed.
    /// </summary>
    internal sealed class BufferState
    {
        internal byte[] Data;
        internal readonly Stopwatch Clock = new Stopwatch();
        internal int StartPosition;
        internal WaveFormat Format;
        internal BufferFlags Flags;
        internal bool Playing;
        internal int Volume;
        internal int References = 1;

        // Values set through SoundBuffer3D or, on a primary buffer, SoundListener3D.
        internal RawVector3 Position3D;
        internal float MinDistance3D;
        internal float MaxDistance3D;
    }

    public class SoundBuffer : IDisposable
    {
        internal readonly BufferState State;
        private bool released;

        /// <summary>Attenuation in hundredths of a decibel (0 is full level).</summary>
        public int Volume
        {
            get { return State.Volume; }
            set { State.Volume = value; }
        }

        public BufferCapabilities Capabilities
        {
            get { return new BufferCapabilities { Flags = State.Flags }; }
        }

        protected SoundBuffer(DirectSound device, SoundBufferDescription description)
        {
            State = new BufferState { Format = description.Format, Flags = description.Flags, Data = new byte[description.BufferBytes] };
        }

        internal SoundBuffer(DirectSound device, SoundBuffer original)
        {
            State = new BufferState { Format = original.State.Format, Flags = original.State.Flags, Data = original.State.Data, Volume = original.Volume };
        }

        internal SoundBuffer(BufferState state)
        {
            State = state;
            State.References++;
        }

        /// <summary>
        /// Another interface of this same buffer. Only SecondarySoundBuffer (IDirectSoundBuffer8)
        /// is stood in for, and a primary buffer has none, as on the device.
        /// </summary>
        public T QueryInterface<T>() where T : SoundBuffer
        {
            if (typeof(T) != typeof(SecondarySoundBuffer) || (State.Flags & BufferFlags.PrimaryBuffer) != 0)
            {
                throw new SharpDXException(Result.NoInterface);
            }
            return (T)(SoundBuffer)new SecondarySoundBuffer(State);
        }

        /// <summary>
        /// The play position in bytes. Setting it moves playback there; while playing, reading it
        /// gives the position reached by now.
        /// </summary>
        public int CurrentPosition
        {
            get { return State.Playing ? Math.Min(State.StartPosition + PlayedBytes(), State.Data.Length) : State.StartPosition; }
            set
            {
                State.StartPosition = value;
                if (State.Playing)
                {
                    State.Clock.Restart();
                }
            }
        }

        public int Status
        {
            get { return IsPlaying() ? (int)BufferStatus.Playing : 0; }
        }

        public void Play(int priority, PlayFlags flags)
        {
            State.Playing = true;
            State.Clock.Restart();
        }

        public void Stop()
        {
            State.StartPosition = CurrentPosition;
            State.Playing = false;
            State.Clock.Reset();
        }

        /// <summary>
        /// Copies the data into the buffer from bufferOffset on; data that does not fit throws,
        /// as the device refuses a lock past the buffer's end.
        /// </summary>
        public void Write(byte[] source, int bufferOffset, LockFlags flags)
        {
            Array.Copy(source, 0, State.Data, bufferOffset, source.Length);
        }

        /// <summary>
        /// Releases this interface; the buffer stops once no interface of it is left.
        /// </summary>
        public void Dispose()
        {
            if (!released)
            {
                released = true;
                if (--State.References == 0)
                {
                    State.Playing = false;
                }
            }
        }

        private bool IsPlaying()
        {
            if (!State.Playing)
            {
                return false;
            }
            if (State.Format == null || State.Format.AverageBytesPerSecond <= 0)
            {
                return true;
            }
            if (State.StartPosition + PlayedBytes() < State.Data.Length)
            {
                return true;
            }
            // Played to the end: the buffer stops by itself.
            Stop();
            return false;
        }

        private int PlayedBytes()
        {
            if (State.Format == null || State.Format.AverageBytesPerSecond <= 0)
            {
                return 0;
            }
            return (int)Math.Min(int.MaxValue, State.Clock.Elapsed.TotalSeconds * State.Format.AverageBytesPerSecond);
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

        internal SecondarySoundBuffer(BufferState state)
            : base(state)
        {
        }
    }

    /// <summary>
    /// The 3D view of a buffer: its values live on the buffer, so every SoundBuffer3D made for one
    /// buffer sees the same position and distances. A buffer made without Control3D has none, so
    /// making one for it throws, as the device refuses that interface.
    /// </summary>
    public class SoundBuffer3D : IDisposable
    {
        private BufferState buffer;

        public SoundBuffer3D(SoundBuffer buffer)
        {
            if ((buffer.State.Flags & BufferFlags.Control3D) == 0)
            {
                throw new SharpDXException(Result.NoInterface);
            }
            this.buffer = buffer.State;
        }

        /// <summary>
        /// Releases this interface; the values stay on the buffer, and this view is no longer usable.
        /// </summary>
        public void Dispose()
        {
            buffer = null;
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
        private readonly BufferState primary;

        public SoundListener3D(SoundBuffer primary)
        {
            this.primary = primary.State;
        }

        public RawVector3 Position
        {
            get { return primary.Position3D; }
            set { primary.Position3D = value; }
        }
    }
}
