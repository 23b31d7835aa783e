using System;
using OpenTK;
using Fendavio.Data;

/// <summary>
/// The part of the player session that plays motions: the current motion and the binder that
/// holds it, the active (weapon-ready) state, the equipped flags, the item set in use, and the
/// actors the player is heading for.
/// </summary>
public abstract class MotionController
{
    /// <summary>
    /// Kinds of motion, one bit each so that callers can test several at once.
    /// </summary>
    [Flags]
    public enum MotionKind
    {
        Neutral = 1,
        Walk = 2,
        Attack = 4,
        Skill = 8,
        /// <summary>A motion picked by number from the motion menu.</summary>
        Select = 16,
    }

    public delegate void PositionChangedHandler(float x, float y, float z);

    /// <summary>
    /// Holds the motion last set: its motion type, number, whether it loops and the motion to
    /// follow it (-1 for none).
    /// </summary>
    public sealed class MotionBinder
    {
        public EnumMotionType MotionType;
        public int MotionId;
        public bool Loop;
        public int NextMotion = -1;
        private bool bound;

        public void Bind(EnumMotionType motionType, int motionId, bool loop, int nextMotion)
        {
            MotionType = motionType;
            MotionId = motionId;
            Loop = loop;
            NextMotion = nextMotion;
            bound = true;
        }

        /// <summary>
        /// True once a motion has been bound.
        /// </summary>
        public bool IsBound() { return bound; }
    }

    public ItemState ActiveState = ItemState.Idle;
    public readonly MotionBinder Binder = new MotionBinder();
    public WanderingActor PrimaryActor;
    public WanderingActor SecondaryActor;

    /// <summary>
    /// Where the current walk leads.
    /// </summary>
    public Vector3 Position;

    /// <summary>
    /// The two character sprites, one per item set.
    /// </summary>
    protected readonly MenuItem PrimarySprite;
    protected readonly MenuItem SecondarySprite;

    private MotionKind currentMotion = MotionKind.Neutral;
    private ActorFlags flags;
    private ItemVariant variant = ItemVariant.First;
    private PositionChangedHandler positionChanged;

    protected MotionController(MenuItem primarySprite, MenuItem secondarySprite)
    {
        PrimarySprite = primarySprite;
        SecondarySprite = secondarySprite;
    }

    /// <summary>
    /// Makes kind the current motion and binds it; a motion picked from the menu is an emotion,
    /// every other kind a weapon motion.
    /// </summary>
    public void SetMotion(MotionKind kind, int motionId, bool loop, int nextMotion)
    {
        currentMotion = kind;
        Binder.Bind(kind == MotionKind.Select ? EnumMotionType.EMOTION : EnumMotionType.ATACK, motionId, loop, nextMotion);
    }

    public MotionKind GetCurrentMotion() { return currentMotion; }

    /// <summary>
    /// Switches between Idle and Active.
    /// </summary>
    public void ToggleActiveState()
    {
        ActiveState = ActiveState == ItemState.Active ? ItemState.Idle : ItemState.Active;
    }

    /// <summary>
    /// The flags of every equipped item, OR-ed together.
    /// </summary>
    public ActorFlags GetFlags() { return flags; }

    public void SetFlags(ActorFlags value) { flags = value; }

    public ItemVariant GetVariant() { return variant; }

    public void SetVariant(ItemVariant value) { variant = value; }

    /// <summary>
    /// Passes the position on to every registered handler.
    /// </summary>
    public void SetCurrentPosition(Vector3 value)
    {
        if (positionChanged != null)
        {
            positionChanged(value.X, value.Y, value.Z);
        }
    }

    public void AddPositionChangedHandler(PositionChangedHandler handler)
    {
        positionChanged += handler;
    }
}
