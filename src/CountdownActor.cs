using OpenTK;

internal sealed class CountdownActor : ActorBase {
    public CountdownActor(WorldObject owner, Vector3 startPosition,
        Vector3 endPosition,
        Vector3 startOffset,
        Vector3 endOffset) : base(owner, startPosition,
        endPosition, startOffset,
        endOffset) {
        Initialize();
    }

    /// <summary>
    ///     Initializes the animation system.
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        this.Segments = new EffectParticle[1];
        Segments[0] = new EffectParticle();
    }

    /// <summary>
    /// Progress counts up until it equals the step count, and the final tick marks done without
    /// advancing the frame.
    /// </summary>
    public override void OnTick() {
        this.Progress++;

        if (Progress == GetStepCount()) {
            base.SetDone(true);
        } else {
            Advance();
        }
    }

    private void Advance() {
        // Each tick moves the single segment's frame by the model's Speed.
        this.Segments[0].Frame += Owner.Model.Speed;
    }

    /// <summary>
    ///     True, if can continue.
    /// </summary>
    private bool CanContinue(){ return true; }
}
