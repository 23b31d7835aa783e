/// <summary>
/// A cached model: its mesh and the animation played on it, which may be null.
/// </summary>
public sealed class ModelHandle : IdentifiedItem
{
    public readonly Animation Animation;
    public bool IsAnimated
    {
        get { return this.Animation != null; }
    }

    public ModelHandle(int id, string name, MeshData mesh, Animation animation)
        : base(id, name, mesh)
    {
        this.Animation = animation;
    }
}
