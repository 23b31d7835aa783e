namespace Fendavio
{
	/// <summary>
	/// Edition of the game whose data folder is in use; each has its own culture setting.
	/// </summary>
	public enum fw
	{
		Original,
		Expansion,
		Remaster,
		Enhanced,
	}
}
