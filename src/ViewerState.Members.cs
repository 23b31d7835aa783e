/// <summary>
/// Switches of ViewerState that only the key handlers and the movement code set, and the values
/// the particle update reads from the host.
/// </summary>
public sealed partial class ViewerState
{
	/// <summary>
	/// Toggled by the N key.
	/// </summary>
	public bool age;

	/// <summary>
	/// Cleared whenever the player picks a new path by hand.
	/// </summary>
	public bool AutoFollow;

	/// <summary>
	/// Downward pull added to a gravity particle's height each tick, in world units per tick
	/// squared.
	/// </summary>
	private float gravity = -0.05f;

	/// <summary>
	/// True while a part is selected (SelectedIndex is not -1): only that part's effects are then
	/// drawn and emitted.
	/// </summary>
	public bool IsVariantFiltered()
	{
		return SelectedIndex != -1;
	}

	/// <summary>
	/// The part (WorldObject.Variant) shown while IsVariantFiltered is true.
	/// </summary>
	public int GetSelectedVariant()
	{
		return SelectedIndex;
	}

	public float Gravity()
	{
		return gravity;
	}

	/// <summary>
	/// A random factor between 0.9 and 1.1 by which a tick scales particle velocities, so a burst
	/// does not move in lockstep.
	/// </summary>
	public float RandomSpread()
	{
		return 0.9f + (float)RandomSource.NextDouble() * 0.2f;
	}
}
