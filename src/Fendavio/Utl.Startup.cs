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
		public static fw cfz(string dataFolder)
		{
			if (string.IsNullOrEmpty(dataFolder) || !Directory.Exists(dataFolder))
			{
				return fw.Original;
			}

			if (AppContext.VisibleKeys.Count > 0)
			{
				return fw.Enhanced;
			}

			if (AppContext.ExpandedKeys.Count > 0)
			{
				return fw.Expansion;
			}

			if (AppContext.ActiveKeys.Count > 0)
			{
				return fw.Remaster;
			}

			return fw.Original;
		}
	}
}
