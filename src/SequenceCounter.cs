using DilmunCommon;

public sealed class SequenceCounter : SceneObject {
    /// <summary>
    ///     The current index.
    /// </summary>
    private int index;

    /// <summary>
    ///     True, if the counter is finished.
    /// </summary>
    private bool finished;

    public SequenceCounter(FrameSet animation) : base(animation) { }

    /// <summary>
    ///     Gets the next index.
    /// </summary>
    public int NextIndex() {
        // Returns the current index and then moves on; on the last frame it returns that frame
        // again and sets finished, so the last index repeats.
        int result = index;
        if ((this.Scene as FrameSet).FrameCount - 1 == index) {
            this.finished = true;
        } else {
            this.index = result + 1;
        }

        return result;
    }

    public bool IsFinished() { return finished; }
}
