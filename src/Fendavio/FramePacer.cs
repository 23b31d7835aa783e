namespace Fendavio
{
	using System.Threading;

	/// <summary>
	/// Frame pacing: after a frame is drawn the UI thread yields for a few milliseconds.
	/// </summary>
	public static class FramePacer
	{
		public static void Wait(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}
	}
}
