/*
 * The base for placed scene items: a fixed identifying item plus mutable placement, layer, active
 * flag and tick count.
 */
using OpenTK;


public class SceneObject
{
    public readonly IdentifiedItem Scene;

    public SpatialState Placement;
    public int Layer;
    public bool IsActive;
    public long Ticks;


    public SceneObject(IdentifiedItem scene)
    {
        Scene = scene;
    }
}
