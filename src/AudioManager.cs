/*
 * Plays sound through three separate paths: MCI string commands sent through winmm for a single
 * music file opened under an alias, System.Media SoundPlayer for files looked up by number in the
 * data directory, and DirectSound buffers for effects, some of them placed in 3D. The constructor
 * stores the window handle and runs Initialize, which fills static state: the DirectSound device,
 * the listener on the primary buffer and the two buffer descriptions that the static PlaySound and
 * PlaySound3D reuse. Effect buffers are loaded once per id into ResourceCache.SoundBuffers, and
 * both play methods share them. Overlapping 3D plays get duplicate buffers kept in
 * ResourceCache.ActiveSounds, and OnFormClosing disposes all of these before the device.
 */
using System;
using System.Runtime.InteropServices;
using System.Media;
using SharpDX.DirectSound;
using SharpDX.Multimedia;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using OpenTK;
using Fendavio;

public sealed partial class AudioManager {

    /// <summary>
    /// Every MCI command here is a string built from StringDecoder pieces plus the alias; a return
    /// of 0 means success, and only OpenMusic checks it.
    /// </summary>
    [DllImportAttribute("winmm.dll", EntryPoint = "mciSendString", CharSet = CharSet.Auto)]
    private static extern int MciSendString(string command, StringBuilder returnString, int returnLength, IntPtr callbackHandle);

    /// <summary>
    /// The opened music file is registered under this name, and every later MCI command addresses
    /// the file through it, so it must not change between OpenMusic and CloseMusic.
    /// </summary>
    string alias = StringDecoder.LookupString(-1118861021);

    string fileName;
    /// <summary>
    /// Set only when the open command succeeds and cleared by CloseMusic; every other music method
    /// does nothing while it is false.
    /// </summary>
    bool isOpen;
    IntPtr windowHandle;

    /// <summary>
    /// Static, so the device and the descriptions below are shared by all instances and by the
    /// static play methods; each construction's Initialize overwrites them.
    /// </summary>
    static DirectSound directSound;
    /// <summary>
    /// Created from the primary buffer; OnCameraMoved moves it, so 3D buffers are heard relative to
    /// the camera.
    /// </summary>
    SoundListener3D listener;
    /// <summary>
    /// At most one music player exists at a time, because PlayMusicTrack stops and disposes the
    /// previous one before replacing it.
    /// </summary>
    public static SoundPlayer musicPlayer;

    /// <summary>
    /// The flags are set once in Initialize, while BufferBytes and Format are overwritten for every
    /// file loaded, so each new buffer takes the size and format of its own file.
    /// </summary>
    static SoundBufferDescription soundDescription;
    static SoundBufferDescription soundDescription3D;
    static WaveFormat waveFormat;
    PrimarySoundBuffer primaryBuffer;

    /// <summary>
    /// The handle is kept because Initialize passes it to SetCooperativeLevel and ResumeMusic
    /// passes it as the MCI callback window. A failed Initialize is not reported; the object is
    /// still built, with no device.
    /// </summary>
    public AudioManager(IntPtr handle) {
        windowHandle = handle;

        Initialize();
    }

    /// <summary>
    /// Cached effect buffers, their playing duplicates and the primary buffer are disposed before
    /// the device, since each buffer was created from it.
    /// </summary>
    public void OnFormClosing(object sender, FormClosingEventArgs e) {
        foreach (var t in ResourceCache.SoundBuffers) {
            t.Value.Dispose();
        }
        // Locked on the same list that PlaySound3D adds to, and cleared so the disposed duplicates
        // are not kept.
        lock (ResourceCache.ActiveSounds) {
            foreach (var t in ResourceCache.ActiveSounds) {
                t.Dispose();
            }
            ResourceCache.ActiveSounds.Clear();
        }
        primaryBuffer?.Dispose();

        ReleaseDevice();
    }

    /// <summary>
    /// Sends a status query for the alias and reads the reply into a 32-character buffer. Only an
    /// exact match with one decoded reply counts as Playing, so any other reply, an MCI error or a
    /// closed file gives Stopped.
    /// </summary>
    public PlaybackStatus GetPlaybackStatus() {
        if (isOpen == true) {
            string command = $"{StringDecoder.LookupString(-1118861005)}{alias}{StringDecoder.LookupString(-1118861051)}";
            // ReturnMessage will contain the return string of the command
            StringBuilder ReturnMessage = new StringBuilder(32);
            MciSendString(command, ReturnMessage, ReturnMessage.Capacity, IntPtr.Zero);
            string returnString = ReturnMessage.ToString();
            if (returnString == StringDecoder.LookupString(-1118861047))
                return PlaybackStatus.Playing;
        }
        return PlaybackStatus.Stopped;
    }

    /// <summary>
    /// The position is appended after the alias as a plain decimal number; the result code is not
    /// checked, so a failed seek leaves no trace.
    /// </summary>
    public void SeekTo(int position) {
        if (isOpen == true) {
            string command = $"{StringDecoder.LookupString(-1118861029)}{alias}{StringDecoder.LookupString(-1118860821)}{position.ToString()}";

            MciSendString(command, null, 0, IntPtr.Zero);
        }
    }

    /// <summary>
    /// Stopping the old player first means two tracks never overlap; if the new file is missing,
    /// musicPlayer stays null and no music plays.
    /// </summary>
    public static void PlayMusicTrack(int id) {
        if (musicPlayer != null) {
            musicPlayer.Stop();
            musicPlayer.Dispose();
            musicPlayer = null;
        }

        // The path is the data directory, then id formatted with a decoded format string, then a
        // decoded suffix; PlayEffect builds the same path.
        string filename = AppContext.DataDirectory + id.ToString(StringDecoder.LookupString(-1118842173)) + StringDecoder.LookupString(-1118834381);
        if (File.Exists(filename)) {
            musicPlayer = new SoundPlayer(filename);
            musicPlayer.Play();
        }

    }

    /// <summary>
    /// On first use, loads the file for id into a buffer with no 3D control and caches it; later
    /// calls reuse the cached buffer, whichever play method created it.
    /// </summary>
    public static void PlaySound(int id) {
        if (directSound == null) return;
        SecondarySoundBuffer sound;
        if (ResourceCache.SoundBuffers.TryGetValue(id, out sound) == false) {
            var result = ResourcePathResolver.ResolveIndexedPath(id, ResourcePathResolver.PathKind.Sound, out string filename);
            if (result == true) {
                using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                using (var soundStream = new SoundStream(fileStream)) {
                    // The whole stream goes into one buffer sized to its length, so a stream of
                    // 44,100 bytes gives a 44,100-byte buffer, written from offset 0.
                    soundDescription.BufferBytes = (int)soundStream.Length;
                    soundDescription.Format = soundStream.Format;

                    sound = new SecondarySoundBuffer(directSound, soundDescription);
                    var buffer = new byte[soundDescription.BufferBytes];
                    soundStream.Read(buffer, 0, buffer.Length);
                    sound.Write(buffer, 0, LockFlags.None);
                    
                    ResourceCache.SoundBuffers.Add(id, sound);

                    soundStream.Close();
                    fileStream.Close();
                }
            }
            else {
                // A failed resolution is logged and nothing is cached, so the next call for the
                // same id tries to resolve it again.
                Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118860807), string.Format(StringDecoder.LookupString(-1118860854), id), StringDecoder.LookupString(-1118860923), StringDecoder.LookupString(-1118860909), 133);
                return;
            }
        }

        if (sound != null) {
            // Rewinding before Play makes a repeat call restart the one cached buffer from the
            // start, whereas PlaySound3D layers a duplicate over a buffer that is already playing.
            sound.CurrentPosition = 0;
            // Every 2D play uses this fixed volume; callers cannot change it.
            sound.Volume = -870;
            sound.Play(0, PlayFlags.None);
        }
    }

    /// <summary>
    /// Loads like PlaySound but with the 3D description, and adds a caller volume and position. If
    /// the cached buffer is already playing, a duplicate plays alongside it, so overlapping
    /// instances are all heard.
    /// </summary>
    public static void PlaySound3D(int id, Vector3 position, int maxDistance, int volume) {
        if (directSound == null) return;
        SecondarySoundBuffer sound;
        if (ResourceCache.SoundBuffers.TryGetValue(id, out sound) == false) {
            var result = ResourcePathResolver.ResolveIndexedPath(id, ResourcePathResolver.PathKind.Sound, out string filename);
            if (result == true) {
                using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                using (var soundStream = new SoundStream(fileStream)) {
                    soundDescription3D.BufferBytes = (int)soundStream.Length;
                    soundDescription3D.Format = soundStream.Format;

                    sound = new SecondarySoundBuffer(directSound, soundDescription3D);
                    var buffer = new byte[soundDescription3D.BufferBytes];
                    soundStream.Read(buffer, 0, buffer.Length);
                    sound.Write(buffer, 0, LockFlags.None);

                    ResourceCache.SoundBuffers.Add(id, sound);

                    soundStream.Close();
                    fileStream.Close();
                }
            }
            else {
                Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118861267), string.Format(StringDecoder.LookupString(-1118860854), id), StringDecoder.LookupString(-1118861250), StringDecoder.LookupString(-1118860909), 177);
                return;
            }
        }

        if (sound != null) {
            // A buffer cached by PlaySound has no 3D control, so it plays without positioning.
            bool has3D = (sound.Capabilities.Flags & BufferFlags.Control3D) != 0;
            if (sound.Status != (int)BufferStatus.Playing) {
                sound.CurrentPosition = 0;
                sound.Volume = volume;

                if (has3D) {
                    var sound3D = new SoundBuffer3D(sound);
                    // Both distances scale with maxDistance: for maxDistance 5 the sound starts
                    // fading beyond 50 and, through Mute3DAtMaxDistance, is muted at 500.
                    sound3D.MinDistance = 10 * maxDistance;
                    sound3D.MaxDistance = 100 * maxDistance;
                    // Height is forced to 0, so only X and Z of the caller's position place the
                    // sound, while the listener takes all three camera coordinates.
                    sound3D.Position = new SharpDX.Vector3(position.X, 0, position.Z);
                    // Disposing the wrapper releases only the 3D interface; the distances and
                    // position stay set on the buffer.
                    sound3D.Dispose();
                }

                sound.Play(0, PlayFlags.None);
            }
            else {
                // The device hands the duplicate back as a plain buffer; its secondary buffer
                // interface is asked for, and the plain one released.
                var copy = directSound.DuplicateSoundBuffer(sound);
                var duplicate = copy.QueryInterface<SecondarySoundBuffer>();
                copy.Dispose();
                duplicate.Volume = volume - 1;

                if (has3D) {
                    var sound3D = new SoundBuffer3D(duplicate);
                    sound3D.MinDistance = 10 * maxDistance;
                    sound3D.MaxDistance = 100 * maxDistance;
                    sound3D.Position = new SharpDX.Vector3(position.X, 0, position.Z);
                    sound3D.Dispose();
                }

                duplicate.Play(0, PlayFlags.None);
                lock (ResourceCache.ActiveSounds) {
                    // Kept in the shared list so OnFormClosing can dispose each duplicate along
                    // with the cached buffers.
                    ResourceCache.ActiveSounds.Add(duplicate);
                }
            }
        }
    }

    /// <summary>
    /// Returns false and releases the device if any step fails; later sound calls then play
    /// nothing.
    /// </summary>
    bool Initialize() {
        try {
            directSound = new DirectSound();
            // The cooperative level is set on the window before any buffer is created; Priority
            // allows the primary buffer to be created here.
            directSound.SetCooperativeLevel(windowHandle, CooperativeLevel.Priority);

            var soundDesc = new SoundBufferDescription();
            // Control3D on the primary buffer is what lets SoundListener3D be built from it.
            soundDesc.Flags = BufferFlags.PrimaryBuffer | BufferFlags.Control3D;
            primaryBuffer = new PrimarySoundBuffer(directSound, soundDesc); // 1차 버퍼. 최대한 고속으로 처리해야 합니다.
            listener = new SoundListener3D(primaryBuffer);




            // Registered only after the listener exists, so OnCameraMoved always finds it set.
            AppContext.Map.AddCameraMovedHandler(OnCameraMoved);
            AppContext.GetInstance().GetSession().AddPositionChangedHandler(OnPositionChanged);


            // The descriptions are built last; if an earlier step throws, the device is released,
            // so the play methods return at their null check before reading them.
            soundDescription = new SoundBufferDescription();
            soundDescription.Flags = BufferFlags.GlobalFocus | BufferFlags.ControlVolume;
            soundDescription3D = new SoundBufferDescription();
            // Mute3DAtMaxDistance silences a 3D buffer past the MaxDistance that PlaySound3D sets,
            // and GlobalFocus keeps both kinds of buffer audible when the window loses focus.
            soundDescription3D.Flags = BufferFlags.GlobalFocus | BufferFlags.ControlVolume | BufferFlags.Control3D | BufferFlags.Mute3DAtMaxDistance;


            return true;
        }
        catch (Exception) {
            ReleaseDevice();
            return false;
        }
    }

    void OnPositionChanged(float x, float y, float z) {



    }

    void OnCameraMoved(float x, float y, float z) {
        listener.Position = new SharpDX.Vector3(x, y, z);
    }


    /// <summary>
    /// Nulling the static field makes PlaySound and PlaySound3D return at once afterwards, for
    /// every instance.
    /// </summary>
    void ReleaseDevice() {
        if (directSound != null) {
            directSound.Dispose();
        }
        directSound = null;
    }

    // Commands in the string argument are case insensitive.
    // The only command recognized by the mciSendString function that is case sensitive is the status volume command.
    public void OpenMusic(string path) {
        // fileName is stored even when the open fails, while isOpen becomes true only on a zero
        // result.
        fileName = path;
        var result = MciSendString($"{StringDecoder.LookupString(-1118861302)}{fileName}{StringDecoder.LookupString(-1118861283)}{alias}", null, 0, IntPtr.Zero);
        if (result != 0) return;
        isOpen = true;
    }

    public void ResumeMusic() {
        if (isOpen == true) {
            // Unlike the other commands, this one passes windowHandle as the callback window.
            string command = $"{StringDecoder.LookupString(-1118861074)}{alias}{StringDecoder.LookupString(-1118861070)}";

            MciSendString(command, null, 0, windowHandle);
        }
    }

    public void PauseMusic() {
        if (isOpen == true) {
            string command = $"{StringDecoder.LookupString(-1118861107)}{alias}";

            MciSendString(command, null, 0, IntPtr.Zero);
        }
    }

    public void StopMusic() {
        if (isOpen == true) {
            string command = $"{StringDecoder.LookupString(-1118861104)}{alias}";

            MciSendString(command, null, 0, IntPtr.Zero);
        }
    }

    public void CloseMusic() {
        if (isOpen == true) {
            string command = $"{StringDecoder.LookupString(-1118861148)}{alias}";

            MciSendString(command, null, 0, IntPtr.Zero);
            // Clearing isOpen lets OpenMusic register the alias again.
            isOpen = false;
        }
    }

    /// <summary>
    /// Builds the same path as PlayMusicTrack and plays that file only if it exists.
    /// </summary>
    public static void PlayEffect(int id, ViewerState host) {
        string filename = AppContext.DataDirectory + id.ToString(StringDecoder.LookupString(-1118842173)) + StringDecoder.LookupString(-1118834381);
        if (File.Exists(filename)) {
            SoundPlayer player = new SoundPlayer(filename);
            player.Play();
            player.Dispose();
        }
    }

    /// <summary>
    /// Holds a secondary buffer together with an AutoResetEvent, both fixed at construction.
    /// </summary>
    private sealed class SoundBufferHolder {
        private readonly SecondarySoundBuffer buffer;
        private readonly AutoResetEvent signal;

        public SoundBufferHolder(SecondarySoundBuffer buffer, AutoResetEvent signal) {
            this.buffer = buffer;
            this.signal = signal;
        }
    }
}
