namespace Fendavio
{
	using System.IO;
	using AppContext = global::AppContext;

	public static partial class Utl
	{
		/// <summary>
		/// Edition of the game in dataFolder, told by the extra content sets found at start-up
		/// (AppContext.VisibleKeys, ExpandedKeys, ActiveKeys, filled from their folders before this
		/// runs). The richest set present decides; a missing folder or no extra set means the
		/// original edition.
		/// </summary>
		public static GameEdition DetectEdition(string dataFolder)
		{
			if (string.IsNullOrEmpty(dataFolder) || !Directory.Exists(dataFolder))
			{
				return GameEdition.Original;
			}

			if (AppContext.VisibleKeys.Count > 0)
			{
				return GameEdition.Enhanced;
			}

			if (AppContext.ExpandedKeys.Count > 0)
			{
				return GameEdition.Expansion;
			}

			if (AppContext.ActiveKeys.Count > 0)
			{
				return GameEdition.Remaster;
			}

			return GameEdition.Original;
		}
	}
}
