/// <summary>
/// Whether the session stands ready for action; ToggleActiveState switches between the two.
/// </summary>
public enum ItemState
{
    Idle = 0,
    Active = 1,
}
