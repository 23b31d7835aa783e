public sealed partial class CommandRouter
{
	public partial struct TimerState
	{
		public void SetRunning(bool value)
		{
			running = value;
		}
	}
}
