public sealed partial class AudioManager {

    /// <summary>
    /// What GetPlaybackStatus reports for the music device.
    /// </summary>
    public enum PlaybackStatus {
        Stopped,
        Playing
    }

    /// <summary>
    /// Sound ids a button plays on press (ButtonControl.ClickSound, cast to int for PlaySound).
    /// 61441 is the interface click, the id also played on picking up and dropping items; Click,
    /// the buttons' default, names the same sound.
    /// </summary>
    public enum SoundId {
        MenuSelect = 61441,
        Click = MenuSelect
    }
}
