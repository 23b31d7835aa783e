namespace Fendavio
{
	using System.Threading;

	/// <summary>
	/// Frame pacing: after a frame is drawn the UI thread yields for a few milliseconds.
	/// </summary>
	public static class kk
	{
		public static void cqn(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}
	}
}
