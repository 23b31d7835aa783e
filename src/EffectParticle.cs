using OpenTK;

/// <summary>
/// One particle of an effect actor (an element of ActorBase.Segments): its age in ticks, the
/// texture frame it shows, where it is and how it moves.
/// </summary>
public sealed class EffectParticle
{
    public int Age;

    /// <summary>
    /// Texture region index; the renderer truncates it, so a fractional step only shows once it
    /// adds up to a whole frame.
    /// </summary>
    public float Frame;

    public Vector3 Location;

    public Vector3 Velocity;

    /// <summary>
    /// The velocity as drawn, including gravity's pull so far.
    /// </summary>
    public Vector3 RenderVelocity;
}
