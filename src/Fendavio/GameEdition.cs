namespace Fendavio
{
	/// <summary>
	/// Edition of the game whose data folder is in use; each has its own ViewerSettings.Edition value.
	/// </summary>
	public enum GameEdition
	{
		Original,
		Expansion,
		Remaster,
		Enhanced,
	}
}
