using System;
using OpenTK;

/// <summary>
/// An actor placed on the map: the stage object it shows, where it stands, the map cell it
/// occupies and how it behaves.
/// </summary>
public sealed class WanderingActor
{
    [Flags]
    public enum ActorBehavior
    {
        SHOP = 1,
        WAIT = 2,
    }

    /// <summary>
    /// DOWN is the state of an actor knocked down; a new actor is in none.
    /// </summary>
    public enum ActorState
    {
        DOWN = 1,
    }

    /// <summary>
    /// The placement record an actor is made from; the same eight values are stored by
    /// PlacedObjectStore and matched again on removal.
    /// </summary>
    public sealed class ActorDefinition
    {
        public readonly string Name;
        public readonly int Zone;
        public readonly Vector3 Origin;
        public readonly string ModelName;
        public readonly float Height;
        public readonly bool Visible;
        public readonly bool AllowFollow;
        public readonly bool Interactable;

        public ActorDefinition(string name, int zone, Vector3 origin, string modelName, float height, bool visible, bool allowFollow, bool interactable)
        {
            Name = name;
            Zone = zone;
            Origin = origin;
            ModelName = modelName;
            Height = height;
            Visible = visible;
            AllowFollow = allowFollow;
            Interactable = interactable;
        }
    }

    public readonly StageObject Scene;
    private readonly ActorDefinition definition;
    private ActorState state;
    public SpatialState Placement;
    public int[] Cell;
    public ActorBehavior Behavior;

    /// <summary>
    /// Only active actors get a marker; knocking an actor down makes it inactive.
    /// </summary>
    public bool IsActive = true;

    /// <summary>
    /// The actor starts on the definition's position and layer, on the cell found for that
    /// position.
    /// </summary>
    public WanderingActor(StageObject scene, ActorDefinition definition)
    {
        Scene = scene;
        this.definition = definition;
        Placement = new SpatialState();
        Placement.Position = definition.Origin;
        Placement.Layer = definition.Zone;
        UpdateCell();
    }

    public ActorDefinition GetDefinition() { return definition; }

    /// <summary>
    /// Finds the map cell under the current position again, after the placement has moved.
    /// </summary>
    public void UpdateCell()
    {
        Cell = AppContext.ChunkManager.GetCell(Placement.Position);
    }

    public void SetState(ActorState value)
    {
        state = value;
        IsActive = state != ActorState.DOWN;
    }
}
